/*
 * Checks the installer and the Apilo button by letting them start Windows programs, which resolve
 * to the scripts in the stubs folder put first on PATH. Each test clears a pelnerel-<program>.txt
 * record in the temp folder, acts, then reads back what the script wrote.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PelneRel.Tests
{
    /// <summary>
    /// The Windows programs the code starts, replaced by the stand-ins in stubs/.
    /// </summary>
    public class InstallTests
    {
        private static readonly string Temp = Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp";

        static InstallTests()
        {
            // A static constructor runs once before the class is first used, so PATH changes
            // before any test starts a program; the ':' separator follows Unix rules.
            Environment.SetEnvironmentVariable("PATH", Env.Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Polls up to 100 times, 50 ms apart (about five seconds), until the record exists with at
        /// least the given number of lines, since the script runs in its own process; then returns
        /// what is there, or an empty string, so assertions fail rather than hang.
        /// </summary>
        private static string Record(string program, int lines)
        {
            var file = Path.Combine(Temp, $"pelnerel-{program}.txt");
            for (int i = 0; i < 100 && (!File.Exists(file) || File.ReadAllLines(file).Length < lines); i++)
            {
                Thread.Sleep(50);
            }
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        [Fact]
        public void Installer_registers_both_controls_on_commit_and_unregisters_them_on_uninstall()
        {
            // A record left from an earlier run would already hold enough lines and end the wait
            // early.
            File.Delete(Path.Combine(Temp, "pelnerel-regsvr32.txt"));
            var installer = new InstallerSetup { Context = new InstallContext(null, new[] { "assemblypath=/opt/pelnerel/PelneRel.exe" }) };

            installer.Commit(new Hashtable());
            var registered = Record("regsvr32", 2);
            Assert.Contains("registered /opt/pelnerel\\PosnetLib.ocx\n", registered);
            Assert.Contains("registered /opt/pelnerel\\ThermalLib.ocx\n", registered);

            installer.Uninstall(new Hashtable());
            // Commit's two lines come first, so waiting for four lines and cutting off the text
            // read earlier leaves only the uninstall lines.
            var unregistered = Record("regsvr32", 4).Substring(registered.Length);
            Assert.Contains("unregistered /opt/pelnerel\\PosnetLib.ocx\n", unregistered);
            Assert.Contains("unregistered /opt/pelnerel\\ThermalLib.ocx\n", unregistered);
        }

        [Fact]
        public void Apilo_button_refuses_an_empty_and_a_non_https_address_and_opens_the_admin_page()
        {
            File.Delete(Path.Combine(Temp, "pelnerel-explorer.txt"));
            Ui.Run(async () =>
            {
                await Env.FreshSettings();
                var form = await Ui.ShownMainForm();
                var address = Ui.Field<TextBox>(form, "tApiUrlOauth");

                foreach (var refused in new[] { " ", "http://shop.test" })
                {
                    address.Text = refused;
                    Ui.Call(form, "bOpenApilo_Click");
                }
                address.Text = "https://shop.test";
                Ui.Call(form, "bOpenApilo_Click");

                Assert.Equal(new[] { "Podaj adres apilo!", "Adres musi zaczynać się od https://" }, Ui.Messages);
            });
            Assert.Equal("https://shop.test/admin/rest-api/new/207/\n", Record("explorer", 1));
        }
    }
}

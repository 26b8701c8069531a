/*
 * Starts the Windows Forms application with at most one running copy for each installed executable
 * path. Main reads the command line and sets AutoStart. It then takes a named mutex built by
 * GenerateGuid. A second copy at the same path gets an error box instead of the main window.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PelneRel
{
    sealed class Program
    {
        static public string IdCode = "pelnerel-baselinker";
        public static readonly string Name = Assembly.GetExecutingAssembly().GetName().Name;
        public static string Licencja = "brak";

        public static MainForm formMain;

        public static bool AutoStart = false;
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // Any argument equal to -autostart sets the flag, ignoring case.
                if (args.Any(x => x.Equals("-autostart", StringComparison.CurrentCultureIgnoreCase)))
                {
                    AutoStart = true;
                }
            }

            bool createdNew;

            // The using block spans Application.Run, so the first copy keeps the mutex for as long
            // as its main form runs.
            using (Mutex mutex = new Mutex(true, GenerateGuid(), out createdNew))
            {
                if (createdNew)
                {
                    System.Net.ServicePointManager.SecurityProtocol =
                        System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    formMain = new MainForm();
                    Application.Run(formMain);
                }
                else
                {
                    MessageBox.Show("Aplikacja jest już uruchomiona!", Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }



        private static string GenerateGuid()
        {
            using (MD5 md5 = MD5.Create())
            {
                // An MD5 hash is exactly 16 bytes, the length the Guid constructor needs. The same
                // executable path always yields the same braced upper-case name, while copies at
                // different paths get different names.
                return '{' + new Guid(md5.ComputeHash(Encoding.Default.GetBytes(Assembly.GetExecutingAssembly().Location))).ToString().ToUpper() + '}';
            }
        }
    }
}

/*
 * Shared test infrastructure. Env rebuilds the program's settings database and printout journal.
 * ShopServer runs the Python shop server on a free loopback port and collects its output. Ui hosts
 * one long-lived Windows Forms UI thread where tests run and message boxes are closed
 * automatically. A typical test calls ShopServer.Settings, which goes through Env.FreshSettings
 * and so also starts the UI thread, runs its body through Ui.Run and waits with Ui.Until. All
 * state here is static and process-wide, which is why parallel test runs are disabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using PelneRel.Database.Models;
using Xunit;

// The tests share the settings database, the printout journal and static state of the program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelneRel.Tests
{
    internal static class Env
    {
        /// <summary>
        /// Tests delete and recreate this file under CommonApplicationData.
        /// </summary>
        public static readonly string DbFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PelneRel\database.sqlite";
        /// <summary>
        /// Goes five levels up from the test binaries to the repository's stubs folder, where
        /// shop_server.py lives.
        /// </summary>
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
        public static readonly string Journal = PelneRel.Stubs.PrintoutJournal.FilePath;

        /// <summary>
        /// A new settings database with the program's defaults and the given changes stored, the
        /// printout journal emptied and the API client rebuilt on its next call.
        /// </summary>
        public static async Task<UserSettings> FreshSettings(Action<UserSettings> change = null)
        {
            // The UI thread must exist before anything can create a control, and every settings
            // reset goes through here.
            Ui.Start();
            // With no database file, ReadFromDatabase starts from the program's defaults.
            DeleteDb();
            File.Delete(Journal);
            await UserSettings.ReadFromDatabase();
            change?.Invoke(UserSettings.CurrentSettings);
            await UserSettings.SaveToDatabase();
            // Clearing Functions' private static client field is what makes the next call rebuild
            // the client. If the field is renamed, GetField returns null and this line throws
            // NullReferenceException.
            typeof(Functions).GetField("client", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return UserSettings.CurrentSettings;
        }

        public static void DeleteDb()
        {
            // Pooled connections can keep the file open; clearing the pools first lets the delete
            // succeed. File.Delete does nothing when the file is already missing.
            SqliteConnection.ClearAllPools();
            File.Delete(DbFile);
        }

        /// <summary>
        /// Returns empty text until the journal has been written, for example right after
        /// FreshSettings deleted it.
        /// </summary>
        public static string JournalText => File.Exists(Journal) ? File.ReadAllText(Journal) : "";

        /// <summary>
        /// With no products passed, the receipt gets one default product: 2 units at a Price_brutto
        /// of 1250.
        /// </summary>
        public static Receipt SampleReceipt(params Product[] products) => new Receipt
        {
            IdParagonu = "1", NumerParagonu = "PAR/1", NrZamowienia = "ZAM-1", MetodaPlatnosci = "Gotówka",
            Products = products.Length > 0 ? products.ToList() : new List<Product>
            {
                new Product { Name = "Kubek", Quantity = 2, Tax_rate = "23", Price_brutto = 1250 }
            }
        };
    }

    /// <summary>
    /// The shop platforms' stand-in (stubs/shop_server.py) on a free port, with the sample data.
    /// </summary>
    internal sealed class ShopServer : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// OutputDataReceived fires on a thread-pool thread, so every access to this list goes
        /// through a lock on it.
        /// </summary>
        private readonly List<string> output = new List<string>();
        public string Url { get; }

        public ShopServer()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped so the script can bind
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            // Needs python3 on PATH; the script receives the port as its only argument.
            process = Process.Start(new ProcessStartInfo("python3", $"\"{Env.Stubs}/shop_server.py\" {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // A null Data marks the end of the stream and is not stored.
            process.OutputDataReceived += (s, e) => { lock (output) { if (e.Data != null) output.Add(e.Data); } };
            process.BeginOutputReadLine();
            // Waits up to 200 × 50 ms = 10 s for the first output line, which is taken as
            // readiness. The constructor returns after that time even if nothing has been printed.
            for (int i = 0; i < 200 && Output == ""; i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Takes a snapshot under the lock, joining the lines with \n.
        /// </summary>
        public string Output { get { lock (output) { return string.Join("\n", output); } } }

        public Task<UserSettings> Settings(ApplicationType type, Action<UserSettings> change = null) => Env.FreshSettings(s =>
        {
            s.ApplicationType = type;
            s.ApiBaseUrl = Url;
            // Gives each platform the token that the server accepts for it.
            s.TokenAPI = type == ApplicationType.Sellasist ? "sellasist-test-key" : type == ApplicationType.Apilo ? "apilo-access" : "shoper-test-token";
            change?.Invoke(s);
        });

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before the next test starts
            // another.
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// Runs tests on one UI thread with a Windows Forms message loop (Mono binds its Windows Forms
    /// synchronization context to the first thread that makes one), and answers the message boxes
    /// that the program shows, keeping their texts.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Texts of the message boxes closed by the timer. Run clears them at the start of each
        /// test.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Stays null until Start has finished, and is set under the lock.
        /// </summary>
        private static SynchronizationContext context;

        /// <summary>
        /// Starts the UI thread, before any control is made.
        /// </summary>
        public static void Start()
        {
            // Locking Messages also serializes concurrent Start calls, so only one UI thread is
            // ever made.
            lock (Messages)
            {
                if (context != null)
                {
                    return;
                }
                SynchronizationContext made = null;
                var ready = new ManualResetEventSlim();
                // The context and the closing timer are created on the new thread, so the timer
                // ticks in that thread's message loop. ready is set before Application.Run blocks.
                var thread = new Thread(() =>
                {
                    made = new WindowsFormsSynchronizationContext();
                    SynchronizationContext.SetSynchronizationContext(made);
                    var closer = new System.Windows.Forms.Timer { Interval = 50 };
                    closer.Tick += (s, e) => CloseMessageBoxes();
                    closer.Start();
                    ready.Set();
                    // With no form passed, the loop runs until the process ends. IsBackground
                    // keeps this thread from holding the process open.
                    Application.Run();
                });
                // Windows Forms requires a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.Wait();
                context = made;
            }
        }

        public static void Run(Func<Task> body, int seconds = 60)
        {
            Start();
            var done = new TaskCompletionSource<bool>();
            // Post queues the body onto the UI thread. The async lambda is async void, so outcomes
            // and exceptions are passed back through done by hand.
            context.Post(async _ =>
            {
                Messages.Clear();
                try
                {
                    await body();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
                finally
                {
                    // OpenForms is copied with ToList because disposing a form changes the
                    // collection. Disposing every form keeps a MainForm from outliving its test.
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.Dispose();
                    }
                }
            }, null);
            // Blocks the calling thread. On timeout the body keeps running on the UI thread, and
            // the exception lists the recorded message texts.
            if (!done.Task.Wait(TimeSpan.FromSeconds(seconds)))
            {
                throw new TimeoutException("UI test did not finish: " + string.Join(" / ", Messages));
            }
        }

        private static void CloseMessageBoxes()
        {
            // Runs every 50 ms on the UI thread. Message boxes are found by type name and their
            // text is read from the private field msgbox_text, so this depends on the Windows
            // Forms implementation in use.
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
            {
                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            }
        }

        /// <summary>
        /// Polls every 20 ms and evaluates the condition on the caller's context, which is the UI
        /// thread inside Run; it gives up after 20 s by default.
        /// </summary>
        public static async Task Until(Func<bool> condition, int seconds = 20)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > deadline)
                {
                    throw new TimeoutException("condition not met");
                }
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// Lets the handlers that were started run on.
        /// </summary>
        public static async Task Settle(int milliseconds = 300)
        {
            await Task.Delay(milliseconds);
        }

        /// <summary>
        /// Reads a private field by reflection. A wrong name makes GetField return null, which
        /// throws NullReferenceException here.
        /// </summary>
        public static T Field<T>(object form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Calls a private handler with the form as sender and EventArgs.Empty unless other
        /// arguments are given.
        /// </summary>
        public static object Call(object form, string handler, EventArgs args = null) =>
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, args ?? EventArgs.Empty });

        public static async Task<MainForm> ShownMainForm()
        {
            var form = new MainForm();
            form.Show();
            // A bound platform box is taken as the sign that the form's startup setup has run.
            // Settle then gives any handlers it started 300 ms to run.
            await Until(() => Field<ComboBox>(form, "cbAppType").DataSource != null);
            await Settle();
            return form;
        }
    }
}

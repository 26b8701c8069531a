/*
 * Starts the desktop app so that only one copy runs for each executable path and optional instance
 * name, and ensures any unhandled error is logged and ends the process. Main installs the
 * fatal-error handlers before calling Run, so failures in start-up are reported the same way as
 * later ones. Run reads the -autostart flag and an optional instance.txt file, then claims a named
 * mutex built by GenerateGuid before opening MainForm. ExitAfterFatalError appends the error to a
 * daily log under local application data, shows a message and exits with code 1.
 */
using System;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace PelneRel
{
	internal sealed class Program
	{
		public static string IdCode = "pelnerel-baselinker";
		public static readonly string Name = Assembly.GetExecutingAssembly().GetName().Name;
		public static MainForm formMain;
		public static string Licencja = "brak";
		/// <summary>
		/// Set only when -autostart appears among the arguments, in any letter case.
		/// </summary>
		public static bool AutoStart = false;
		/// <summary>
		/// Stays null unless instance.txt exists beside the executable and holds non-blank text.
		/// </summary>
		public static string InstanceName = null;

		[STAThread]
		private static void Main(string[] args)
        {
            try
            {
				// CatchException sends UI-thread exceptions to the ThreadException handler below
				// instead of the default Windows Forms error dialog.
				System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
				System.Windows.Forms.Application.ThreadException += (sender, error) => ExitAfterFatalError(error.Exception);
				// ExceptionObject is typed object and need not be an Exception, so a placeholder
				// exception is made to keep the handler's parameter non-null.
				AppDomain.CurrentDomain.UnhandledException += (sender, error) =>
					ExitAfterFatalError(error.ExceptionObject as Exception ?? new Exception("Nieznany błąd krytyczny."));

				Run(args);
            }
            catch (Exception error)
            {
				ExitAfterFatalError(error);
			}
		}

		private static int reportingFatalError;

		private static void ExitAfterFatalError(Exception error)
		{
			// Only the first caller reports. A second fatal error, from another thread or from
			// inside this method, exits at once without a second log entry or dialog.
			if (Interlocked.Exchange(ref reportingFatalError, 1) != 0)
			{
				Environment.Exit(1);
			}

			string logPath = null;
			try
			{
				var logDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelviRo", "FenteBex", "Logs");
				System.IO.Directory.CreateDirectory(logDirectory);
				// One file per calendar day, named fatal- followed by yyyyMMdd. Each error is
				// appended with an ISO 8601 timestamp line.
				logPath = System.IO.Path.Combine(logDirectory, "fatal-" + DateTime.Today.ToString("yyyyMMdd") + ".log");
				System.IO.File.AppendAllText(logPath, DateTimeOffset.Now.ToString("o") + Environment.NewLine + error + Environment.NewLine, Encoding.UTF8);
			}
			catch
			{
				// A failed log write leaves logPath null, so the message tells the user that the
				// log could not be saved.
				logPath = null;
			}

			// Showing the dialog can throw too. That is swallowed so the process still reaches
			// Exit.
			try
			{
				System.Windows.Forms.MessageBox.Show(
					"FenteBex nie może kontynuować pracy i zostanie zamknięty. " +
					(logPath != null ? "Szczegóły błędu zapisano w: " + logPath : "Nie udało się zapisać dziennika błędu. Skontaktuj się z pomocą techniczną."),
					"FenteBex",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);
			}
			catch
			{
			}

			Environment.Exit(1);
		}

		private static void Run(string[] args)
		{
			if (args.Length>0)
			{
				if(args.Any(x => x.Equals("-autostart", StringComparison.CurrentCultureIgnoreCase)))
				{
					AutoStart = true; //urpchamiaj za Windowsem
				}
			}

			// The instance file is looked up beside the executable, not in the working directory.
			string instanceFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "instance.txt");
			if(System.IO.File.Exists(instanceFileName))
			{
				string content = System.IO.File.ReadAllText(instanceFileName).Trim();
				// A blank file leaves InstanceName null, so the mutex name matches the case with
				// no file.
				if(content.Length>0)
					InstanceName = content; //uruchamiaj równolegle 

			}

			bool ok;
			// GenerateGuid reads InstanceName, so instance.txt must be read first. ok is false
			// when another process already owns a mutex with the same name. The using block keeps
			// the mutex until Application.Run returns.
			using (var m = new Mutex(true, GenerateGuid(), out ok))
			{
				if (ok)
				{ 
					// The protocol set is changed before MainForm is built, so connections made by
					// the form use it.
					System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11;
					System.Windows.Forms.Application.EnableVisualStyles();
					System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
					formMain = new MainForm();
					System.Windows.Forms.Application.Run(formMain);
				}
				else
					System.Windows.Forms.MessageBox.Show("Aplikacja jest już uruchomiona!", Name, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}

		}


		/// <summary>
		/// Generuje Guid muteksu na podstawie ścieżki programu i nazwy instancji
		/// </summary>
		static string GenerateGuid()
		{
			using (MD5 md = MD5.Create())
			{
				string fp = System.Reflection.Assembly.GetExecutingAssembly().Location;
				if (InstanceName != null)
					fp += InstanceName;
				// Adding the instance name to the path gives a different hash, and so a different
				// mutex, for each instance name. Copies with different names can then run side by
				// side.
				byte[] hash = md.ComputeHash(Encoding.Default.GetBytes(fp));

				// MD5 gives 16 bytes, the exact length the Guid byte constructor needs. The result
				// is an upper-case GUID in braces.
				return "{" + new System.Guid(hash).ToString().ToUpper() + "}";
			}

		}



		
	}
}

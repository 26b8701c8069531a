/*
 * Runs during setup: after the install is committed it registers the two OCX controls beside the
 * installed assembly using regsvr32 silently, and on uninstall it unregisters them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Path = System.IO.Path;

namespace PelneRel
{
    [RunInstaller(true)]
    public class InstallerSetup : Installer
    {
        private IContainer components;

        public InstallerSetup()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            // Only a failure to start a process lands in this catch; regsvr32 is not awaited, so
            // its own result is never checked here.
            try
            {
                RegisterOcx();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Nie udało się zaktualizować pliku konfiguracyjnego aplikacji: " + ex.Message);
                Rollback(savedState);
            }

        }

        /// <summary>
        /// The folder comes from the installer's assemblypath parameter; /s suppresses dialogs, and
        /// /u unregisters.
        /// </summary>
        private void RegisterOcx(bool uninstall = false)
        {
            string args = uninstall ? "/u /s " : "/s ";
            Process.Start("regsvr32", args + $"\"{Path.GetDirectoryName(Context.Parameters["assemblypath"])}\\{"PosnetLib.ocx"}\"");
            Process.Start("regsvr32", args + $"\"{Path.GetDirectoryName(Context.Parameters["assemblypath"])}\\{"ThermalLib.ocx"}\"");
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            // Runs after the base uninstall, with the same silent regsvr32 calls.
            RegisterOcx(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}

/*
 * Installer hook that registers two OCX controls from the install folder with regsvr32 on commit
 * and unregisters them on uninstall. If registration cannot be started, Commit shows a message box
 * and calls Rollback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;

namespace PelneRel
{
    [RunInstaller(true)]
    public class InstallerSetup : System.Configuration.Install.Installer
    {
        private IContainer components;

        public InstallerSetup()
        {
            InitializeComponent();
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
            try
            {
                RegisterOcx();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Nie udało się zaktualizować pliku konfiguracyjnego aplikacji: " + e.Message);
                Rollback(savedState);
            }
        }

        /// <summary>
        /// Starts regsvr32 silently, adding /u to unregister, for each control beside the installed
        /// assembly. Process.Start does not wait, so a failure inside regsvr32 goes unseen; only a
        /// failure to start throws.
        /// </summary>
        private void RegisterOcx(bool uninstall = false)
        {
            string args = uninstall ? "/u /s " : "/s ";
            Process.Start("regsvr32", args + string.Format("\"{0}\\{1}\"", Path.GetDirectoryName(Context.Parameters["assemblypath"]), "PosnetLib.ocx"))?.Dispose();
            Process.Start("regsvr32", args + string.Format("\"{0}\\{1}\"", Path.GetDirectoryName(Context.Parameters["assemblypath"]), "ThermalLib.ocx"))?.Dispose();
        }

        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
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

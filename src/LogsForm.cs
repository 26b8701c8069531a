/*
 * Shows date and text rows of log entries, filled once on load from up to 1000 entries read
 * asynchronously through SqliteDB.
 */
using System;
using System.Windows.Forms;
using PelneRel.Database;

namespace PelneRel
{
    /// <summary>
    /// Lists the latest log entries, newest first.
    /// </summary>
    public class LogsForm : Form
    {
        private readonly ListView lvLogs = new ListView();

        public LogsForm()
        {
            Text = "Logi";
            Size = new System.Drawing.Size(800, 500);
            lvLogs.Dock = DockStyle.Fill;
            lvLogs.View = View.Details;
            lvLogs.FullRowSelect = true;
            lvLogs.Columns.Add("Data", 140);
            lvLogs.Columns.Add("Info", 620);
            Controls.Add(lvLogs);
            Load += LogsForm_Load;
        }

        /// <summary>
        /// Load handlers must return void, hence async void; the await resumes on the form's UI
        /// thread, so the items can be added directly without SafeInvoke.
        /// </summary>
        private async void LogsForm_Load(object sender, EventArgs e)
        {
            foreach (var log in await SqliteDB.GetLastXLogs(1000))
            {
                lvLogs.Items.Add(new ListViewItem(new[] { log.When.ToString("yyyy-MM-dd HH:mm:ss"), log.Info }));
            }
        }
    }
}

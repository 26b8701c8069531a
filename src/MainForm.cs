/*
 * Runs the main window of a receipt-printing tool. It checks a license, verifies an API token for
 * one of three shop platforms (Shoper, Sellasist or Apilo), loads stored settings into the
 * controls and then starts a WinForms timer that calls PrintingJob.Print at the configured
 * interval. Startup goes through MainForm_Shown in a fixed order: read settings, CheckLicense,
 * VerifyToken, then InitializeSettings, and each step must succeed before the next runs. The
 * license, token and start buttons repeat the same chain by hand, and each uses its own caption to
 * switch between a check path and a change or stop path. Nearly every control handler copies its
 * value into UserSettings.CurrentSettings and saves it, so the code detaches those handlers while
 * binding or restoring values and reattaches them afterwards.
 */
using PelneRel.Api.Models;
using PelneRel.Api.License;
using PelneRel.Api;
using PelneRel.Database;
using PelneRel.Database.Models;
using PelneRel.Printers;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace PelneRel
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Shared license client. After GetFullLicenseInfo it exposes Message, ValidDate and
        /// IsLicenseValid, and both CheckLicense and TimerLicenseOnTick read that state, so the
        /// shown expiry date comes from whichever of them called last.
        /// </summary>
        public static Api.License.LicenseApi lapi = new Api.License.LicenseApi();
        private int LicenseRetiresCount = 0;
        /// <summary>
        /// StartListening creates a new timer on each start, and the stop branch of bStart_Click
        /// sets it to null. Other handlers stop it through ?. because it is null before the first
        /// start.
        /// </summary>
        public static System.Windows.Forms.Timer printReceiptTimer;
        /// <summary>
        /// Created in MainForm_Shown, started only after a successful start, and stopped by the
        /// stop, change-token and change-license paths.
        /// </summary>
        public static System.Windows.Forms.Timer licenseTimer;
        IScheduler _scheduler;

        public MainForm()
        {
            this.InitializeComponent();

            // The OAuth panel is closed by shrinking it to 1×1 pixels rather than hiding it.
            // linkLabelToken opens it by resizing it over the form, and the cancel and login
            // handlers shrink it back to this size.
            this.pOauth.Size = new Size(1, 1);
        }

        /// <summary>
        /// Connects the printer on the calling thread, which is the UI thread for both callers,
        /// while a background watchdog waits 10000 ms. Exceptions from Connect are logged and
        /// returned as false.
        /// </summary>
        private bool ConnectWithTimeout(IPrinter printer)
        {
            bool connected = false;
            bool done = false;
            Exception exception = null;
            // Each named instance has its own Run value. The same name is built in
            // InitializeSettings and cbAutostart_CheckedChanged.
            var startupKeyName = Program.InstanceName != null ? $"FenteBex_{Program.InstanceName}" : "FenteBex";
            bool wasInStartup;
            // The autostart value is removed for the length of the attempt. If the watchdog ends
            // the process while Connect still blocks, the restore in finally is not reached and
            // the app no longer starts with Windows. Write access is needed for DeleteValue.
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
            {
                wasInStartup = key.GetValue(startupKeyName) != null;
                if (wasInStartup)
                {
                    key.DeleteValue(startupKeyName, false);
                }
            }


            // Fire-and-forget watchdog that checks done after 10 s; only the finally block sets
            // done. MessageBox.Show blocks until the user confirms, so the exit comes after that
            // confirmation plus 500 ms.
            Task.Run(async () =>
            {
                await Task.Delay(10000);
                if (!done)
                {
                    Functions.Logs("TIMEOUT: Połączenie z drukarką przekroczyło limit czasu. Aplikacja zostanie zamknięta.");
                    System.Windows.Forms.MessageBox.Show("Przekroczono limit czasu połączenia!\r\n\r\n" +
                        "Nieoczekiwany błąd w połączeniu z drukarką. Prawdopodobnie drukarka nie pracuje na tym porcie. Aplikacja zostanie zamknięta. Po ponownym uruchomieniu zmień port.",
                        "Timeout połączenia",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                    // Close the hanging application instance.
                    await Task.Delay(500);
                    Environment.Exit(1);
                }
            });

            // Any exception from Connect counts as a failed connection. It is kept and logged only
            // after the registry value has been restored.
            try
            {
                connected = printer.Connect();
            }
            catch (Exception ex)
            {
                exception = ex;
                connected = false;
            }
            finally
            {
                // Setting done makes the watchdog stand down. The restored Run value is the
                // current executable path, the same value cbAutostart_CheckedChanged writes.
                done = true;
                if (wasInStartup)
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                    {
                        key.SetValue(startupKeyName, Application.ExecutablePath);
                    }
                }
            }

            if (exception != null)
            {
                Functions.Logs("Błąd podczas połączenia: " + exception.Message);
            }


            return connected;
        }

        private async void CreateLicenseTimer()
        {
            licenseTimer = new System.Windows.Forms.Timer();
            // 12 hours is 43,200,000 ms, which fits the int Interval. The timer is only built and
            // wired here; bStart_Click starts it once printing begins.
            licenseTimer.Interval = (int)TimeSpan.FromHours(12).TotalMilliseconds;
            licenseTimer.Tick += TimerLicenseOnTick;
        }

        private async void TimerLicenseOnTick(Object sender, EventArgs e)
        {
            // Shoper has no license check, so ticks do nothing for it.
            if (UserSettings.CurrentSettings.ApplicationType == ApplicationType.Shoper)
            {
                return;
            }

            // The timer is stopped during the awaited request so no further tick fires meanwhile.
            // It is restarted only when the license is still valid.
            licenseTimer.Stop();

            // A failed request is swallowed, and the validity check below then uses whatever state
            // lapi holds after the failure.
            try
            {
                await lapi.GetFullLicenseInfo(UserSettings.CurrentSettings.LicenseKey, this.ProductVersion,
                    UserSettings.CurrentSettings.ApplicationType.ToString());
            }
            catch (Exception)
            {
            }

            if (!lapi.IsLicenseValid(ModulesEnum.PelneRelClassic))
            {
                // While printing runs, the Start button reads "Zatrzymaj", so this call takes the
                // stop branch, which stops both timers and disconnects the printer. The license
                // timer is therefore not restarted on this path.
                bStart_Click(sender, EventArgs.Empty);
                if (!string.IsNullOrEmpty(lapi.Message))
                {
                    MessageBox.Show(lapi.Message);
                }

                return;
            }

            lLicenseValidTo.SafeInvoke(t =>
            {
                t.Text = "Licencja do: " + lapi.ValidDate.ToString("dd.MM.yyyy");
            });

            licenseTimer.Start();
        }

        private void comboBoxNumerWydruku_SelectedIndexChanged(object sender, EventArgs e)
        {
        }


        private void gbReciptSettings_Enter(object sender, EventArgs e)
        {
        }

        private async void cbFooter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler is attached only in InitializeSettings, after binding. The (int) cast
            // unboxes the bound Key, so the Footers keys must be ints.
            UserSettings.CurrentSettings.Stopka = (int)cbFooter.SelectedValue;
            await UserSettings.SaveToDatabase();
        }

        private async void cbSaveLogs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The same key-unboxing rule applies to YesNoEntries; Logi holds the selected key, not
            // the display text.
            UserSettings.CurrentSettings.Logi = (int)cbSaveLogs.SelectedValue;
            await UserSettings.SaveToDatabase();
        }

        private async void cbPrinterProtocolSelectedIndexChanged(object sender, EventArgs e)
        {
            UserSettings.CurrentSettings.Protocol = (string)cbPrinterProtocol.SelectedValue;
            // SetConnectionProtocol reloads the allowed connection types for the new printer
            // protocol and may replace a stored ConnectionProtocol that is no longer offered. The
            // save afterwards persists that replacement too.
            SetConnectionProtocol();
            await UserSettings.SaveToDatabase();
        }

        private async void cbComPortProtocolSelectedIndexChanged(object sender, EventArgs e)
        {
            // The port name shares the Connection setting with the TCP/IP address.
            // SetConnectionDetails clears the address box when it finds a COM name there.
            UserSettings.CurrentSettings.Connection = (string)cbComPort.SelectedValue;
            await UserSettings.SaveToDatabase();
        }

        private async void cbComSpeedProtocolSelectedIndexChanged(object sender, EventArgs e)
        {
            UserSettings.CurrentSettings.ComPortSpeed = (string)cbComSpeed.SelectedValue;
            await UserSettings.SaveToDatabase();
        }

        private async void cbConnectionProtocolSelectedIndexChanged(object sender, EventArgs e)
        {
            UserSettings.CurrentSettings.ConnectionProtocol = (int)cbConnectionProtocol.SelectedValue;
            // Switching between COM (key 0) and TCP/IP redraws the connection controls before
            // saving.
            SetConnectionDetails();
            await UserSettings.SaveToDatabase();
        }

        private async void cbComFlowControllProtocolSelectedIndexChanged(object sender, EventArgs e)
        {
            UserSettings.CurrentSettings.FlowControl = (int)cbComFlowControll.SelectedValue;
            await UserSettings.SaveToDatabase();
        }

        private async void cbMinimizeToTray_CheckedChanged(object sender, EventArgs e)
        {
            UserSettings.CurrentSettings.MinimizeToTray = cbMinimizeToTray.Checked;
            await UserSettings.SaveToDatabase();
        }

        private async void nudInterval_ValueChanged(object sender, EventArgs e)
        {
            // Stored in seconds, and the designer sets a minimum of 2. A running print timer keeps
            // its old interval, because StartListening reads this value only when it builds the
            // timer.
            UserSettings.CurrentSettings.Interwal = (int)nudInterval.Value;
            await UserSettings.SaveToDatabase();
        }

        private async void nudProductLength_ValueChanged(object sender, EventArgs e)
        {
            // The designer limits this to 30–80 characters, with a default of 40.
            UserSettings.CurrentSettings.ProductLength = (int)nudProductLength.Value;
            await UserSettings.SaveToDatabase();
        }

        private async void tIpAddress_Leave(object sender, EventArgs e)
        {
            if (!tIpAddress.Text.Contains(":") || tIpAddress.Text.Split('.').Length < 4)
            {
                MessageBox.Show(
                    "Adres IP nie jest poprawny. Czy na pewno podałeś port? Przykładowy adres: 192.168.0.10:1234",
                    "Błędny adres IP",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }

            UserSettings.CurrentSettings.Connection = tIpAddress.Text;
            await UserSettings.SaveToDatabase();
        }

        private async void MainForm_Shown(object sender, EventArgs e)
        {
            // The license timer must exist before any path reaches bStart_Click, which calls
            // licenseTimer.Start() without a null check.
            CreateLicenseTimer();
            // Settings load first. The text fields below use ?., but later lines read
            // CurrentSettings directly, so this read has to leave it non-null.
            await UserSettings.ReadFromDatabase();

            tLicenseKey.Text = UserSettings.CurrentSettings?.LicenseKey;
            tToken.Text = UserSettings.CurrentSettings?.TokenAPI;
            tApiBaseUrl.Text = UserSettings.CurrentSettings?.ApiBaseUrl;

            // Binding DataSource selects the first enum value and would raise the handler, which
            // would save that value over the stored one. Detaching the handler prevents this.
            cbAppType.SelectedIndexChanged -= cbAppType_SelectedIndexChanged;

            cbAppType.DataSource = Enum.GetValues(typeof(ApplicationType));
            cbAppType.SelectedIndexChanged += cbAppType_SelectedIndexChanged;
            // The handler is already reattached here, so a stored type other than the first entry
            // raises it. It then saves the type again, shows or hides the license controls and,
            // for Shoper, runs CheckLicense.
            cbAppType.SelectedItem = UserSettings.CurrentSettings.ApplicationType;

            // Without a stored key (Shoper needs none) or token the settings stay disabled until
            // the user checks them by hand.
            if (UserSettings.CurrentSettings.ApplicationType != ApplicationType.Shoper && string.IsNullOrEmpty(UserSettings.CurrentSettings?.LicenseKey))
            {
                return;
            }

            // A missing token also stops startup here; the user then enters one and uses the
            // check-token button.
            if (string.IsNullOrEmpty(UserSettings.CurrentSettings?.TokenAPI))
            {
                return;
            }


            // License, then token, then settings. Any failure leaves the settings group disabled,
            // as the designer created it.
            if (!await CheckLicense())
            {
                return;
            }


            if (await VerifyToken())
            {
                await InitializeSettings();
            }
        }

        /// <summary>
        /// Enables the settings group, fills the combos and checkboxes from CurrentSettings and
        /// enables Start. It runs only after VerifyToken succeeds, from MainForm_Shown or
        /// bCheckToken_Click.
        /// </summary>
        private async Task InitializeSettings()
        {
            tToken.SafeInvoke(x =>
            {
                gbAllSettings.Enabled = true;
                // These handlers are detached while DataSource and SelectedValue are set, because
                // binding raises SelectedIndexChanged and the handlers would write intermediate
                // values to the database.
                cbFooter.SelectedIndexChanged -= cbFooter_SelectedIndexChanged;
                cbSaveLogs.SelectedIndexChanged -= cbSaveLogs_SelectedIndexChanged;
                cbPrinterProtocol.SelectedIndexChanged -= cbPrinterProtocolSelectedIndexChanged;

                tToken.Text = UserSettings.CurrentSettings?.TokenAPI;
                tApiBaseUrl.Text = UserSettings.CurrentSettings?.ApiBaseUrl;

                cbFooter.DataSource = new BindingSource(UserSettings.Footers, null);
                cbFooter.ValueMember = "Key";
                cbFooter.DisplayMember = "Value";
                cbFooter.SelectedValue = UserSettings.CurrentSettings.Stopka;
                cbFooter.SelectedIndexChanged += cbFooter_SelectedIndexChanged;

                cbSaveLogs.DataSource = new BindingSource(UserSettings.YesNoEntries, null);
                cbSaveLogs.ValueMember = "Key";
                cbSaveLogs.DisplayMember = "Value";
                cbSaveLogs.SelectedValue = UserSettings.CurrentSettings.Logi;
                cbSaveLogs.SelectedIndexChanged += cbSaveLogs_SelectedIndexChanged;

                cbPrinterProtocol.DataSource = new BindingSource(UserSettings.PrinterProtocols, null);
                cbPrinterProtocol.ValueMember = "Key";
                cbPrinterProtocol.DisplayMember = "Value";
                cbPrinterProtocol.SelectedValue = UserSettings.CurrentSettings.Protocol;
                cbPrinterProtocol.SelectedIndexChanged += cbPrinterProtocolSelectedIndexChanged;

                // The designer range of 30–80 applies, and NumericUpDown rejects a stored value
                // outside it with an exception. Its ValueChanged handler stays attached, so a
                // changed value is saved again.
                nudProductLength.Value = UserSettings.CurrentSettings.ProductLength;

                // Restores the connection types, checkboxes, interval and COM or TCP/IP controls
                // from CurrentSettings.
                SetConnectionProtocol();


                var startupKeyName = Program.InstanceName != null ? $"FenteBex_{Program.InstanceName}" : "FenteBex";
                using (var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run",
                    true))
                {
                    // Autostart state is read from the registry, not from the settings. Setting
                    // Checked raises cbAutostart_CheckedChanged, which writes the same value back
                    // or deletes a value that is already absent.
                    cbAutostart.Checked = key.GetValue(startupKeyName) != null;
                }

                // Either a Run entry or Program.AutoStart starts printing at once. Minimizing
                // raises Resize, which hides the form to the tray when MinimizeToTray is set.
                if (cbAutostart.Checked || Program.AutoStart)
                {
                    WindowState = FormWindowState.Minimized;
                    bStart_Click(this, EventArgs.Empty);

                    notifyIcon.ShowBalloonTip(2000, "FenteBex", "Drukowanie uruchomione", ToolTipIcon.Info);
                }

                tToken.Enabled = false;
                tApiBaseUrl.Enabled = false;
                bStart.Enabled = true;
            });
        }

        private void SetConnectionProtocol()
        {
            // The connection types come keyed by int. SetConnectionDetails treats key 0 as COM and
            // any other key as TCP/IP.
            var printerConnections = UserSettings.ConnectionProtocols();

            cbConnectionProtocol.SelectedIndexChanged -= cbConnectionProtocolSelectedIndexChanged;
            cbConnectionProtocol.DataSource = new BindingSource(printerConnections, null);
            cbConnectionProtocol.ValueMember = "Key";
            cbConnectionProtocol.DisplayMember = "Value";
            // A stored type that is not offered falls back to the first offered key, so the combo
            // shows an offered entry. First() requires the dictionary to be non-empty.
            if (!printerConnections.ContainsKey(UserSettings.CurrentSettings.ConnectionProtocol))
            {
                UserSettings.CurrentSettings.ConnectionProtocol = printerConnections.First().Key;
            }

            cbConnectionProtocol.SelectedValue = UserSettings.CurrentSettings.ConnectionProtocol;
            cbConnectionProtocol.SelectedIndexChanged += cbConnectionProtocolSelectedIndexChanged;
            // MinimizeToTray, and Interwal further down, are restored with their handlers
            // attached, so each restore saves the settings once more.
            cbMinimizeToTray.Checked = UserSettings.CurrentSettings.MinimizeToTray;

            // These checkboxes are detached while restoring because cbAddPtu, cbAlways23Vat and
            // cbVatExempt show a warning dialog when checked, and cbNewSellasistDocs would reload
            // the series from the API.
            cbAddPtu.CheckedChanged -= cbAddPtu_CheckedChanged;
            cbAddPtu.Checked = UserSettings.CurrentSettings.AddPtuLetter;
            cbAddPtu.CheckedChanged += cbAddPtu_CheckedChanged;

            cbAlways23Vat.CheckedChanged -= cbAlways23Vat_CheckedChanged;
            cbAlways23Vat.Checked = UserSettings.CurrentSettings.Always23Vat;
            cbAlways23Vat.CheckedChanged += cbAlways23Vat_CheckedChanged;

            cbVatExempt.CheckedChanged -= cbVatExempt_CheckedChanged;
            cbVatExempt.Checked = UserSettings.CurrentSettings.VatExempt;
            cbVatExempt.CheckedChanged += cbVatExempt_CheckedChanged;


            cbDontUpdateReceiptNumber.CheckedChanged -= cbDontUpdateReceiptNumber_CheckedChanged;
            cbDontUpdateReceiptNumber.Checked = UserSettings.CurrentSettings.DontUpdateNumberInOms;
            cbDontUpdateReceiptNumber.CheckedChanged += cbDontUpdateReceiptNumber_CheckedChanged;

            cbAddSkuToName.CheckedChanged -= cbAddSkuToName_CheckedChanged;
            cbAddSkuToName.Checked = UserSettings.CurrentSettings.AddSkuToName;
            cbAddSkuToName.CheckedChanged += cbAddSkuToName_CheckedChanged;

            cbNewSellasistDocs.CheckedChanged -= cbNewSellasistDocs_CheckedChanged;

            cbNewSellasistDocs.Checked = UserSettings.CurrentSettings.NewDocsSellasist;
            cbNewSellasistDocs.CheckedChanged += cbNewSellasistDocs_CheckedChanged;


           
            nudInterval.Value = UserSettings.CurrentSettings.Interwal;
            SetConnectionDetails();
        }

        /// <summary>
        /// Switches the printer group between COM mode (port, speed and flow-control combos) and
        /// TCP/IP mode (one IP:PORT text box), then loads the matching stored values.
        /// </summary>
        private void SetConnectionDetails()
        {
            if (UserSettings.CurrentSettings.ConnectionProtocol == 0)
            {
                lConnectionTypeDescription.Text = "Port COM:";
                cbComPort.Visible = true;
                tIpAddress.Visible = false;
                cbComSpeed.Visible = true;
                tIpPort.Visible = false;
                lConnectionTypeSub.Visible = true;
                lConnectionTypeSub.Text = "Prędkość:";
                cbComFlowControll.Visible = true;

                // Clear handler event, otherwise function will execute on datasource init 
                cbComPort.SelectedIndexChanged -= cbComPortProtocolSelectedIndexChanged;
                cbComSpeed.SelectedIndexChanged -= cbComSpeedProtocolSelectedIndexChanged;
                cbComFlowControll.SelectedIndexChanged -= cbComFlowControllProtocolSelectedIndexChanged;

                // If binding the system COM ports throws, the port combo is disabled and its
                // handler is not reattached, so port changes are not saved until the next rebuild.
                try
                {
                    cbComPort.DataSource = new BindingSource(UserSettings.SystemComPorts, null);
                    cbComPort.ValueMember = "Key";
                    cbComPort.DisplayMember = "Value";
                    cbComPort.SelectedValue = UserSettings.CurrentSettings.Connection;
                    cbComPort.SelectedIndexChanged += cbComPortProtocolSelectedIndexChanged;
                }
                catch
                {
                    cbComPort.Enabled = false;
                    Functions.Logs("Brak portów COM na komputerze");
                }


                cbComSpeed.DataSource = new BindingSource(UserSettings.ComPortsSpeed, null);
                cbComSpeed.ValueMember = "Key";
                cbComSpeed.DisplayMember = "Value";
                // Speeds are matched as strings, the same type
                // cbComSpeedProtocolSelectedIndexChanged casts back to.
                cbComSpeed.SelectedValue = UserSettings.CurrentSettings.ComPortSpeed;
                cbComSpeed.SelectedIndexChanged += cbComSpeedProtocolSelectedIndexChanged;

                cbComFlowControll.DataSource = new BindingSource(UserSettings.FlowControls, null);
                cbComFlowControll.ValueMember = "Key";
                cbComFlowControll.DisplayMember = "Value";
                cbComFlowControll.SelectedValue = UserSettings.CurrentSettings.FlowControl;
                cbComFlowControll.SelectedIndexChanged += cbComFlowControllProtocolSelectedIndexChanged;

                // Display kontroli przepływu wg. protokołu
                cbComFlowControll.Visible = true;

                // The flow-control combo is shown only for the Thermal and Posnet protocols. For
                // others it is hidden, but the stored FlowControl value is left unchanged.
                if (!new[] { "Thermal", "Posnet" }.Contains(UserSettings.CurrentSettings.Protocol))
                {
                    cbComFlowControll.Visible = false;
                }
            }
            else // TCP_IP
            {
                lConnectionTypeDescription.Text = "Adres IP:PORT (np. 192.168.0.10:1234)";
                cbComPort.Visible = false;
                tIpAddress.Visible = true;
                cbComSpeed.Visible = false;
                tIpPort.Visible = false;
                lConnectionTypeSub.Visible = false;
                lConnectionTypeSub.Text = "Port:";
                cbComFlowControll.Visible = false;

                // Connection holds either a COM port name or an IP:PORT string. A COM name left
                // over from COM mode is cleared rather than shown as an address.
                tIpAddress.Text = UserSettings.CurrentSettings.Connection;
                if (tIpAddress.Text.Contains("COM"))
                {
                    tIpAddress.Text = "";
                }
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The list starts with the key "null" for all series, and that entry is all that remains
        /// if the request or parsing fails. NewDocsSellasist picks the operation-document endpoint
        /// or the document endpoint, and only series whose DocumentType is receipts or receipt are
        /// kept.
        /// </summary>
        private async Task InitSellasistData()
        {
            var series = new Dictionary<string, string>() { { "null", "Wszystkie" } };
            try
            {
                string response = "";
                if (UserSettings.CurrentSettings.NewDocsSellasist)
                {
                    response = await Functions.APIRawResponse("operationdocuments_series", null, HttpMethod.Get);
                }
                else
                {
                    response = await Functions.APIRawResponse("documents_series", null, HttpMethod.Get);
                }
                // A duplicate Id makes ToDictionary throw before anything is added. An Id equal to
                // "null" makes series.Add throw after earlier entries were added. Both end in the
                // catch below.
                foreach (var ser in Api.JsonHelpers.DeserializeObject<List<SellasistDocumentSeries>>(response,
                                 new JsonSerializerSettings(), DuplicatePropertyNameHandling.Ignore)
                             .Where(x => x.DocumentType == "receipts" || x.DocumentType == "receipt")
                             .ToDictionary(x => x.Id.ToString(), x => x.Name))
                {
                    series.Add(ser.Key, ser.Value);
                }
            }
            catch (Exception)
            {
                // ignore
            }

            cbReciptSeries.SafeInvoke(x =>
            {
                try
                {
                    cbReciptSeries.SelectedIndexChanged -= cbReciptSeries_SelectedIndexChanged;
                }
                catch
                {
                    //ignore
                }

                cbReciptSeries.DataSource = new BindingSource(series, null);
                cbReciptSeries.ValueMember = "Key";
                cbReciptSeries.DisplayMember = "Value";
                // SeriesId is compared with the string keys, so the all-series entry is selected
                // by the literal "null".
                cbReciptSeries.SelectedValue = UserSettings.CurrentSettings.SeriesId;
                cbReciptSeries.SelectedIndexChanged += cbReciptSeries_SelectedIndexChanged;
            });
        }

        /// <summary>
        /// Unlike InitSellasistData, this has no default entry and no catch: any exception here
        /// propagates to VerifyToken, which tells the user to add a receipt series and exits.
        /// </summary>
        private async Task InitApiloData()
        {
            var ser = await Functions.APIRawResponse("finance/document-configs/?type=5", null, HttpMethod.Get);
            var result = Api.JsonHelpers.DeserializeObject<ApiloDocumentSeries>(ser,
                new JsonSerializerSettings(), DuplicatePropertyNameHandling.Ignore);
            var series = result.DocumentConfigs.ToDictionary(x => x.Id.ToString(), x => x.Name);

            // Payment names are initialised before the combo is bound. A failure here also
            // propagates to VerifyToken.
            await Functions.InitPaymentNames();

            cbReciptSeries.SafeInvoke(x =>
            {
                try
                {
                    cbReciptSeries.SelectedIndexChanged -= cbReciptSeries_SelectedIndexChanged;
                }
                catch
                {
                    //ignore
                }

                cbReciptSeries.DataSource = new BindingSource(series, null);
                cbReciptSeries.ValueMember = "Key";
                cbReciptSeries.DisplayMember = "Value";
                cbReciptSeries.SelectedValue = UserSettings.CurrentSettings.SeriesId;

                cbReciptSeries.SelectedIndexChanged += cbReciptSeries_SelectedIndexChanged;
            });
        }

        /// <summary>
        /// Checks the token with one probe request per platform, with forceInit: true. A null reply
        /// counts as a rejected token.
        /// </summary>
        private async Task<bool> VerifyToken()
        {
            JObject response = null;
            switch (UserSettings.CurrentSettings.ApplicationType)
            {
                case ApplicationType.Sellasist:
                    // Sellasist uses the statuses endpoint as the probe, and series are loaded
                    // only after it answers.
                    response = await Functions.API("statuses", null, HttpMethod.Get, forceInit: true);
                    if (response != null)
                    {
                        await InitSellasistData();
                    }

                    break;
                case ApplicationType.Apilo:
                    // Apilo uses the OAuth tokens stored in SQLite, not the text box. Without a
                    // stored token the response stays null and the token is reported as invalid.
                    var tokenApilo = (await SqliteDB.GetTokensByAppType(ApplicationType.Apilo)).FirstOrDefault();
                    if (tokenApilo != null)
                    {
                        // Refreshes when the access token expires within three days; for example,
                        // an expiry two days away is earlier than now plus three days. A failed
                        // refresh is shown, but the probe below still runs.
                        if (tokenApilo.AccessTokenExpireAt < DateTime.Now.AddDays(3))
                        {
                            try
                            {
                                await RefreshApiloToken(tokenApilo);
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show(e.Message);
                            }
                        }

                        // The empty path makes the probe hit the Apilo base endpoint.
                        response = await Functions.API("", null, HttpMethod.Get, forceInit: true);
                        if (response != null)
                        {
                            try
                            {
                                await InitApiloData();
                            }
                            catch (Exception)
                            {
                                // A missing receipt series ends the application after this
                                // message.
                                MessageBox.Show("Brak serii paragonów w apilo! Dodaj serię pargonów i uruchom program ponownie!");
                                Application.Exit();
                            }
                        }
                    }

                    break;
                case ApplicationType.Shoper:
                    // Shoper uses the new-receipts endpoint as the probe, and no series are loaded
                    // for it.
                    response = await Functions.API("getNewReceipts", null, HttpMethod.Get, forceInit: true);
                    break;
            }

            if (response == null)
            {
                MessageBox.Show(
                    "Token jest niepoprawny lub nieaktywny",
                    "Podaj poprawny token!",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );

                return false;
            }

            // bCheckToken_Click tests this caption to choose its change-token path.
            bCheckToken.Text = "Zmień token";
            cbAppType.Enabled = false;
            return true;
        }

        /// <summary>
        /// Starts or stops printing, and the caption "Zatrzymaj" marks the running state. Starting
        /// re-checks the license, locks the controls, builds the printer, re-verifies the token and
        /// tests a connection, and only then starts both timers.
        /// </summary>
        private async void bStart_Click(object sender, EventArgs e)
        {
            if (bStart.Text == "Zatrzymaj")
            {
                tToken.Enabled = true;
                tApiBaseUrl.Enabled = true;
                gbAllSettings.Enabled = true;
                cbAppType.Enabled = true;
                bStart.Text = "Uruchom";
                // The timers stop before the printer disconnects, and printReceiptTimer is dropped
                // so StartListening builds a new one on the next start.
                printReceiptTimer?.Stop();
                licenseTimer?.Stop();
                printReceiptTimer = null;
                // Disconnect errors are ignored, so the stop branch always returns with the form
                // editable.
                try
                {
                    UserSettings.CurrentSettings.Printer.Disconnect();
                }
                catch (Exception)
                {
                }
                return;
            }

            // A failed license check leaves the caption and controls untouched.
            if (!await CheckLicense())
            {
                return;
            }


            bStart.Text = "Zatrzymaj";
            gbAllSettings.Enabled = false;
            tToken.Enabled = false;
            tApiBaseUrl.Enabled = false;
            cbAppType.Enabled = false;


            // The printer has to be built from the current settings before ConnectWithTimeout
            // reads CurrentSettings.Printer.
            UserSettings.CurrentSettings.SetPrinterImplementation();
            // A token failure restores the editable state shown in the stop branch; no timer or
            // connection has been started yet.
            if (!await VerifyToken())
            {
                MessageBox.Show("Nieprawidłowy token API!");
                tToken.Enabled = true;
                tApiBaseUrl.Enabled = true;
                gbAllSettings.Enabled = true;
                cbAppType.Enabled = true;
                bStart.Text = "Uruchom";
                return;
            }

            IPrinter testPrinter = UserSettings.CurrentSettings.Printer;

            // The connection is only tested here and then closed. A hang longer than 10 s ends the
            // process through the watchdog.
            if (ConnectWithTimeout(testPrinter))
            {
                testPrinter.Disconnect();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Połączenie nie powiodło się!", "Test połączenia",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tToken.Enabled = true;
                tApiBaseUrl.Enabled = true;
                gbAllSettings.Enabled = true;
                cbAppType.Enabled = true;
                bStart.Text = "Uruchom";
                return;
            }

            Text = "Fiscal | Pracuję...";
            // licenseTimer was created in MainForm_Shown; StartListening builds the print timer.
            licenseTimer.Start();
            StartListening();
        }

        private void MainForm_Resize(Object sender, EventArgs e)
        {
            // The ?? false covers settings that are not loaded yet. The balloon is skipped under
            // Program.AutoStart, where InitializeSettings shows its own.
            if (WindowState == FormWindowState.Minimized && (UserSettings.CurrentSettings?.MinimizeToTray ?? false))
            {
                Hide();
                notifyIcon.Visible = true; // Show tray icon
                if (!Program.AutoStart)
                {
                    notifyIcon.ShowBalloonTip(1000);
                }
            }
        }

        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Undoes the tray hide: show the form, restore it and remove the icon.
            Show();
            WindowState = FormWindowState.Normal;
            notifyIcon.Visible = false; // Remove tray icon
        }

        private void buttonTestuj_Click(object sender, EventArgs e)
        {
            // Builds the printer from the current settings, so the test uses the values just
            // picked in the combos. The same 10 s watchdog applies.
            UserSettings.CurrentSettings.SetPrinterImplementation();
            IPrinter testPrinter = UserSettings.CurrentSettings.Printer;

            if (ConnectWithTimeout(testPrinter))
            {
                System.Windows.Forms.MessageBox.Show("Połączenie poprawne!", "Test połączenia", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                testPrinter.Disconnect();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Połączenie nie powiodło się!", "Test połączenia",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private async void CreateScheduler()
        {
            StdSchedulerFactory factory = new StdSchedulerFactory(new NameValueCollection
            {
                { "quartz.serializer.type", "binary" }
            });

            // get a scheduler
            _scheduler = await factory.GetScheduler();
            await _scheduler.Start();
        }

        /// <summary>
        /// Interwal is in seconds, so the default of 3 gives 3000 ms between ticks. A WinForms
        /// timer raises Tick on the UI thread, so PrintingJob.Print runs there.
        /// </summary>
        private async void StartListening()
        {
            printReceiptTimer = new System.Windows.Forms.Timer();
            printReceiptTimer.Interval = UserSettings.CurrentSettings.Interwal * 1000;
            printReceiptTimer.Tick += PrintingJob.Print;
            printReceiptTimer.Start();
        }

        private async void bLogsToFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "txt files (*.txt)|*.txt";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // The default name is "Logi " followed by the year, month, day, hour and minute as
            // digits.
            saveFileDialog.FileName = string.Format("Logi {0:yyyyMMddHHmm}", DateTime.Now);
            saveFileDialog.Title = "Gdzie zapisać logi?";
            if (saveFileDialog.ShowDialog() != DialogResult.OK) return;

            // Logs are read only after the dialog returns OK, and 1000 is passed to
            // Log.GetLogsToFile.
            var logs = await Log.GetLogsToFile(1000);

            // The output is semicolon-separated text: a header row Data;Info, then one row per
            // entry with When and Info inserted by string interpolation.
            var csv = new StringBuilder();
            csv.AppendLine("Data;Info");
            foreach (var log in logs)
            {
                csv.AppendLine($"{log.When};{log.Info}");
            }

            // save csv file to path
            File.WriteAllText(saveFileDialog.FileName, csv.ToString());
        }

        private void linkLabelToken_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Shoper and Sellasist open a help page in the default browser. Apilo opens the OAuth
            // panel instead.
            switch (UserSettings.CurrentSettings.ApplicationType)
            {
                case ApplicationType.Shoper:
                    Process.Start("https://fim.shoper.pl/settings/receipts");
                    break;
                case ApplicationType.Sellasist:
                    Process.Start("https://sellasist.pl/pomoc/czym-jest-api-jak-w-sellasist-wygenerowac-klucz-api");
                    break;
                case ApplicationType.Apilo:
                    // The panel fills the form with a 5 px margin on each side. The shop address
                    // is copied into the panel only when one has been entered.
                    pOauth.Size = new Size(this.Width - 10, this.Height - 10);
                    pOauth.Location = new Point(5, 5);
                    pOauth.Enabled = true;
                    if (!string.IsNullOrEmpty(tApiBaseUrl.Text))
                    {
                        tApiUrlOauth.Text = tApiBaseUrl.Text;
                    }

                    break;
                default: break;
            }
        }

        private async void cbAppType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When SelectedValue does not parse, appType falls back to the enum's default value.
            Enum.TryParse<ApplicationType>(cbAppType.SelectedValue.ToString(), out var appType);
            UserSettings.CurrentSettings.ApplicationType = appType;
            await UserSettings.SaveToDatabase();
            // Shoper hides the license key controls. CheckLicense skips the remote check for
            // Shoper and unlocks the token controls directly.
            if (appType == ApplicationType.Shoper)
            {
                label5.Visible = false;
                tLicenseKey.Visible = false;
                bCheckLicense.Visible = false;

                await CheckLicense();
            }
            else
            {
                label5.Visible = true;
                tLicenseKey.Visible = true;
                bCheckLicense.Visible = true;
            }
        }

        private async void bCheckToken_Click(object sender, EventArgs e)
        {
            // VerifyToken sets this caption. This path reopens the token fields, disables
            // settings, resets the Start caption and stops both timers.
            if (bCheckToken.Text == "Zmień token")
            {
                tToken.Enabled = true;
                tApiBaseUrl.Enabled = true;
                gbAllSettings.Enabled = false;
                bStart.Text = "Uruchom";
                bCheckToken.Text = "Sprawdź token";
                cbAppType.Enabled = true;
                printReceiptTimer?.Stop();
                licenseTimer?.Stop();
                return;
            }

            // The trimmed token and base URL are saved before verification, so a rejected token
            // stays stored while the settings group remains disabled.
            UserSettings.CurrentSettings.TokenAPI = tToken.Text.Trim();
            UserSettings.CurrentSettings.ApiBaseUrl = tApiBaseUrl.Text.Trim();

            await UserSettings.SaveToDatabase();

            if (!await VerifyToken())
            {
                return;
            }

            await InitializeSettings();
        }

        private void llApiUrlInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // linkLabel1 on the OAuth panel also uses this handler; it only shows an address hint
            // for each platform.
            switch (UserSettings.CurrentSettings.ApplicationType)
            {
                case ApplicationType.Shoper:
                    MessageBox.Show("Podaj adres API");
                    break;
                case ApplicationType.Sellasist:
                    MessageBox.Show("Podaj twój adres panelu klienta, np.: https://twojsklep.sellasist.pl/");
                    break;
                case ApplicationType.Apilo:
                    MessageBox.Show("Podaj twój adres panelu klienta, np.: https://twojsklep.apilo.com/");
                    break;
                default: break;
            }
        }

        private void bOauthCancel_Click(object sender, EventArgs e)
        {
            // Closing means shrinking back to 1×1, the constructor's state. The entered values
            // stay in the boxes.
            pOauth.Size = new Size(1, 1);
        }

        /// <summary>
        /// Exchanges an Apilo authorization code for tokens. The four fields are checked in order,
        /// and the first empty one is reported.
        /// </summary>
        private async void bOauthLogin_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(tClientId.Text))
            {
                MessageBox.Show("Podaj Client ID!");
                return;
            }

            if (string.IsNullOrEmpty(tClientSecret.Text))
            {
                MessageBox.Show("Podaj Client Secret!");
                return;
            }

            if (string.IsNullOrEmpty(tAuthCode.Text))
            {
                MessageBox.Show("Podaj kod autoryzacji!");
                return;
            }
            
            if (string.IsNullOrEmpty(tApiUrlOauth.Text))
            {
                MessageBox.Show("Podaj adres sklepu!");
                return;
            }

            // Basic authentication sends Base64 of the ASCII string clientId:clientSecret; for
            // example, "id:secret" is encoded as aWQ6c2VjcmV0.
            string auth = tClientId.Text + ":" + tClientSecret.Text;
            string encodedAuth = Convert.ToBase64String(Encoding.ASCII.GetBytes(auth));
            var url = tApiUrlOauth.Text;

            using var client = new HttpClient();
            // A trailing '/' is removed before /rest/auth/token/ is appended, so the join has
            // exactly one slash.
            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }

            url += "/rest/auth/token/";
            // The empty request URI resolves against client.BaseAddress. That address is set
            // inside the try, so an address Uri cannot parse is handled like a failed login.
            using var request = new HttpRequestMessage(HttpMethod.Post, "");

            request.Headers.Add("accept", "application/json");
            request.Headers.Add("Authorization", "Basic " + encodedAuth);
            // Sends grantType authorization_code with the pasted code as token, and developerId
            // empty.
            request.Content = new StringContent("{\r\n  \"grantType\": \"authorization_code\",\r\n  \"token\": \"" +
                                                tAuthCode.Text + "\",\r\n  \"developerId\": \"\"\r\n}");
            string resultString;
            // On failure (a refused code, a malformed address or a shop that cannot be reached)
            // the reason goes to the log and nothing stored is changed.
            try
            {
                client.BaseAddress = new Uri(url);
                using var response = await client.SendAsync(request);
                resultString = await response.Content.ReadAsStringAsync();
                // A non-success reply throws with its body as the message, so the log receives the
                // server's error text.
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(resultString);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd przy logowaniu. Stwórz nową aplikcję w Apilo i spróbuj ponownie!");
                Functions.Logs(ex.Message);
                return;
            }

            var tokens = Api.JsonHelpers.DeserializeObject<Api.Models.OauthToken>(resultString,
                new JsonSerializerSettings(), DuplicatePropertyNameHandling.Ignore);
            // Only one Apilo token row is kept: every stored row is deleted before the new one is
            // inserted.
            var dbAccessTokens = await SqliteDB.GetTokensByAppType(ApplicationType.Apilo);
            foreach (var accessToken in dbAccessTokens)
            {
                await SqliteDB.Delete(accessToken);
            }

            tokens.ApplicationType = ApplicationType.Apilo;
            // Client ID and secret are stored with the tokens because RefreshApiloToken needs them
            // later for its own Basic header.
            tokens.ClientId = tClientId.Text;
            tokens.ClientSecret = tClientSecret.Text;
            await SqliteDB.InsertData(tokens);
            tApiBaseUrl.Text = tApiUrlOauth.Text;
            tToken.Text = tokens.AccessToken;

            // The settings now hold the new access token and the entered address. This handler
            // does not run VerifyToken, so gbAllSettings stays as it was.
            UserSettings.CurrentSettings.TokenAPI = tokens.AccessToken;
            UserSettings.CurrentSettings.ApiBaseUrl = tApiBaseUrl.Text;

            await UserSettings.SaveToDatabase();
            pOauth.Size = new Size(1, 1);
        }

        /// <summary>
        /// Trades the stored refresh token for a new token pair at the same endpoint as the login,
        /// using the stored client credentials and the saved base address.
        /// </summary>
        private async Task RefreshApiloToken(Api.Models.OauthToken apiloToken)
        {
            // An expired refresh token throws before any request is sent. VerifyToken catches this
            // and shows the message.
            if (apiloToken.RefreshTokenExpireAt < DateTime.Now)
            {
                throw new Exception("Token apilo jest nieważny. Powiąż aplikacje ponownie!");
            }

            string auth = apiloToken.ClientId + ":" + apiloToken.ClientSecret;
            string encodedAuth = Convert.ToBase64String(Encoding.ASCII.GetBytes(auth));
            var url = UserSettings.CurrentSettings.ApiBaseUrl;

            using var client = new HttpClient();
            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
            }

            url += "/rest/auth/token/";
            // BaseAddress is set outside any try here, so an address Uri cannot parse reaches
            // VerifyToken as an exception.
            client.BaseAddress = new Uri(url);
            using var request = new HttpRequestMessage(HttpMethod.Post, "");

            request.Headers.Add("accept", "application/json");
            request.Headers.Add("Authorization", "Basic " + encodedAuth);
            request.Content = new StringContent("{\r\n  \"grantType\": \"refresh_token\",\r\n  \"token\": \"" +
                                                apiloToken.RefreshToken + "\",\r\n  \"developerId\": \"\"\r\n}");
            using var response = await client.SendAsync(request);
            var resultString = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                Functions.Logs(resultString);
                throw new Exception("Błąd przy logowaniu. Stwórz nową aplikcję w Apilo i spróbuj ponownie!");
            }

            var tokens = Api.JsonHelpers.DeserializeObject<Api.Models.OauthToken>(resultString,
                new JsonSerializerSettings(), DuplicatePropertyNameHandling.Ignore);
            // As in bOauthLogin, the stored Apilo rows are replaced by one new row that keeps the
            // original client ID and secret.
            var dbAccessTokens = await SqliteDB.GetTokensByAppType(ApplicationType.Apilo);
            foreach (var accessToken in dbAccessTokens)
            {
                await SqliteDB.Delete(accessToken);
            }


            tokens.ApplicationType = ApplicationType.Apilo;
            tokens.ClientId = apiloToken.ClientId;
            tokens.ClientSecret = apiloToken.ClientSecret;
            await SqliteDB.InsertData(tokens);
            tApiBaseUrl.Text = UserSettings.CurrentSettings.ApiBaseUrl;
            tToken.Text = tokens.AccessToken;

            // Only the token setting changes; ApiBaseUrl is already the value just used.
            UserSettings.CurrentSettings.TokenAPI = tokens.AccessToken;

            await UserSettings.SaveToDatabase();
        }

        private async void cbReciptSeries_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler is attached only after InitSellasistData or InitApiloData has bound the
            // list, so picking a row saves its key as SeriesId.
            UserSettings.CurrentSettings.SeriesId = cbReciptSeries.SelectedValue.ToString();
            await UserSettings.SaveToDatabase();
        }

        private async void bCheckLicense_Click(object sender, EventArgs e)
        {
            // CheckLicense sets this caption after success. This path locks the token controls and
            // settings, stops both timers and reopens the key box.
            if (bCheckLicense.Text == "Zmień licencję")
            {
                bCheckLicense.Text = "Sprawdź licencję";
                tToken.Enabled = false;
                tApiBaseUrl.Enabled = false;
                bCheckToken.Enabled = false;
                llApiUrlInfo.Enabled = false;
                linkLabelToken.Enabled = false;

                gbAllSettings.Enabled = false;
                bStart.Text = "Uruchom";
                bCheckToken.Text = "Sprawdź token";
                printReceiptTimer?.Stop();
                licenseTimer?.Stop();

                tLicenseKey.Enabled = true;
                return;
            }

            // An empty key is rejected before anything is saved. A non-empty key is saved before
            // it is checked, so an invalid key still stays stored.
            string licenseKey = tLicenseKey.Text;
            if (string.IsNullOrEmpty(licenseKey))
            {
                MessageBox.Show("Podaj klucz licencyjny!", "Brak klucza", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }


            UserSettings.CurrentSettings.LicenseKey = licenseKey;
            await UserSettings.SaveToDatabase();

            await CheckLicense();
        }

        /// <summary>
        /// Shoper needs no license, so for it the remote check is skipped. For other types, a
        /// throwing request counts as an invalid key, and the license must cover
        /// ModulesEnum.PelneRelClassic.
        /// </summary>
        private async Task<bool> CheckLicense()
        {
            if (UserSettings.CurrentSettings.ApplicationType != ApplicationType.Shoper)
            {
                string licenseKey = UserSettings.CurrentSettings.LicenseKey;

                try
                {
                    await lapi.GetFullLicenseInfo(licenseKey, this.ProductVersion,
                        UserSettings.CurrentSettings.ApplicationType.ToString());
                }
                catch (Exception)
                {
                    MessageBox.Show("Nieprawidłowy klucz!", "Błąd klucza", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return false;
                }

                // Any server message is shown even when the license is valid. For an invalid
                // license it appears again in the second dialog.
                if (!string.IsNullOrEmpty(lapi.Message))
                {
                    MessageBox.Show(lapi.Message);
                }

                if (!lapi.IsLicenseValid(ModulesEnum.PelneRelClassic))
                {
                    MessageBox.Show("Brak aktywnej licencji!\r\n" + lapi.Message);
                    return false;
                }
            }

            cbAppType.SafeInvoke(x =>
            {
                tLicenseKey.Enabled = false;
                bCheckLicense.Text = "Zmień licencję";
                cbAppType.Enabled = true;
                tToken.Enabled = true;
                tApiBaseUrl.Enabled = true;
                bCheckToken.Enabled = true;
                llApiUrlInfo.Enabled = true;
                linkLabelToken.Enabled = true;
                if (UserSettings.CurrentSettings.ApplicationType != ApplicationType.Shoper)
                {
                    // The date is shown as dd.MM.yyyy. Shoper keeps the designer's placeholder
                    // dashes.
                    lLicenseValidTo.Text = "Licencja do: " + lapi.ValidDate.ToString("dd.MM.yyyy");
                }
            });

            return true;
        }

        private void bOpenApilo_Click(object sender, EventArgs e)
        {
            var url = tApiUrlOauth.Text;
            if (string.IsNullOrWhiteSpace(url))
            {
                MessageBox.Show("Podaj adres apilo!");
                return;
            }

            if (!url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
            {
                MessageBox.Show("Adres musi zaczynać się od https://");
                return;
            }

            if (!url.EndsWith("/"))
            {
                url += '/';
            }

            url += "admin/rest-api/new/207/";

            // Passing the URL to explorer opens it with the default browser.
            System.Diagnostics.Process.Start("explorer", url);
        }

        private void bShowLogs_Click(object sender, EventArgs e)
        {
            // Each click opens another non-modal log window.
            new LogsForm().Show();
        }

        private async void cbAddPtu_CheckedChanged(object sender, EventArgs e)
        {
            // The warning appears only when checking. Unchecking saves silently, and the value is
            // stored whatever the dialog returns.
            if (cbAddPtu.Checked)
            {
                MessageBox.Show(
                    "Zaznaczenie tego pola doda literę stawki VAT do nazwy. W tym przypadku drukarka nie będzie w stanie sprawdzić z jakim VATem produkt był fiskalizowany wcześniej. To oznacza, że jeśli w programie wysyłającym paragony do drukarki fiskalnej masz źle zmapowane stawki VAT - paragon zostanie wystawiony ze złą stawką.",
                    "UWAGA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            UserSettings.CurrentSettings.AddPtuLetter = cbAddPtu.Checked;
            await UserSettings.SaveToDatabase();
        }

        private async void cbAlways23Vat_CheckedChanged(object sender, EventArgs e)
        {
            // Like cbAddPtu, only checking shows a warning, and the flag is saved either way.
            if (cbAlways23Vat.Checked)
            {
                MessageBox.Show(
                    "Wszystkie pozycje na paragonie zostaną wystawione z jedną stawką - 23%!",
                    "UWAGA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            UserSettings.CurrentSettings.Always23Vat = cbAlways23Vat.Checked;
            await UserSettings.SaveToDatabase();
        }

        private async void cbDontUpdateReceiptNumber_CheckedChanged(object sender, EventArgs e)
        {
            // Saved at once with no confirmation dialog.
            UserSettings.CurrentSettings.DontUpdateNumberInOms = cbDontUpdateReceiptNumber.Checked;
            await UserSettings.SaveToDatabase();
        }

        private async void cbAddSkuToName_CheckedChanged(object sender, EventArgs e)
        {
            // Saved at once with no confirmation dialog.
            UserSettings.CurrentSettings.AddSkuToName = cbAddSkuToName.Checked;
            await UserSettings.SaveToDatabase();
        }

        private void cbAutostart_CheckedChanged(object sender, EventArgs e)
        {
            // Each named instance gets its own Run value, e.g. "FenteBex_" plus InstanceName.
            // Instances therefore do not overwrite each other's autostart.
            var startupKeyName = Program.InstanceName != null ? $"FenteBex_{Program.InstanceName}" : "FenteBex";
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
            {
                if (cbAutostart.Checked)
                {
                    // Stores the current executable path. Unchecking deletes the value with
                    // throwOnMissing false, so an absent value is not an error.
                    key.SetValue(startupKeyName, Application.ExecutablePath);
                }
                else
                {
                    key.DeleteValue(startupKeyName, false);
                }
            }
        }

        private async void cbVatExempt_CheckedChanged(object sender, EventArgs e)
        {
            // The same warn-on-check pattern as cbAlways23Vat, here for the VAT-exempt rate.
            if (cbVatExempt.Checked)
            {
                MessageBox.Show(
                    "Wszystkie pozycje na paragonie zostaną wystawione z jedną stawką - zwolniony!",
                    "UWAGA", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            UserSettings.CurrentSettings.VatExempt = cbVatExempt.Checked;
            await UserSettings.SaveToDatabase();
        }

        private async void cbNewSellasistDocs_CheckedChanged(object sender, EventArgs e)
        {
            UserSettings.CurrentSettings.NewDocsSellasist = cbNewSellasistDocs.Checked;
            await UserSettings.SaveToDatabase();
            // The flag chooses which series endpoint InitSellasistData queries, so the list is
            // reloaded and the saved SeriesId is applied to the new entries.
            await InitSellasistData(); 
        }
    }
}

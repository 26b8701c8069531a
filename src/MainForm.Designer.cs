namespace PelneRel
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.gbReciptSettings = new System.Windows.Forms.GroupBox();
            this.labelSeria = new System.Windows.Forms.Label();
            this.cbReciptSeries = new System.Windows.Forms.ComboBox();
            this.nudProductLength = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.cbFooter = new System.Windows.Forms.ComboBox();
            this.labelStopka = new System.Windows.Forms.Label();
            this.labelLogi = new System.Windows.Forms.Label();
            this.cbSaveLogs = new System.Windows.Forms.ComboBox();
            this.tToken = new System.Windows.Forms.TextBox();
            this.labelToken = new System.Windows.Forms.Label();
            this.lLicenseValidTo = new System.Windows.Forms.Label();
            this.gbFiscalSettings = new System.Windows.Forms.GroupBox();
            this.lFlowControll = new System.Windows.Forms.Label();
            this.cbComPort = new System.Windows.Forms.ComboBox();
            this.lConnectionTypeDescription = new System.Windows.Forms.Label();
            this.labelProtokol = new System.Windows.Forms.Label();
            this.buttonTestuj = new System.Windows.Forms.Button();
            this.cbPrinterProtocol = new System.Windows.Forms.ComboBox();
            this.cbConnectionProtocol = new System.Windows.Forms.ComboBox();
            this.labelKomunikacja = new System.Windows.Forms.Label();
            this.cbComFlowControll = new System.Windows.Forms.ComboBox();
            this.lConnectionTypeSub = new System.Windows.Forms.Label();
            this.cbComSpeed = new System.Windows.Forms.ComboBox();
            this.tIpPort = new System.Windows.Forms.TextBox();
            this.tIpAddress = new System.Windows.Forms.TextBox();
            this.bStart = new System.Windows.Forms.Button();
            this.gbAdditionalSettings = new System.Windows.Forms.GroupBox();
            this.cbNewSellasistDocs = new System.Windows.Forms.CheckBox();
            this.cbVatExempt = new System.Windows.Forms.CheckBox();
            this.cbAutostart = new System.Windows.Forms.CheckBox();
            this.cbAddSkuToName = new System.Windows.Forms.CheckBox();
            this.cbDontUpdateReceiptNumber = new System.Windows.Forms.CheckBox();
            this.cbAlways23Vat = new System.Windows.Forms.CheckBox();
            this.cbAddPtu = new System.Windows.Forms.CheckBox();
            this.bShowLogs = new System.Windows.Forms.Button();
            this.bLogsToFile = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.nudInterval = new System.Windows.Forms.NumericUpDown();
            this.cbMinimizeToTray = new System.Windows.Forms.CheckBox();
            this.pOauth = new System.Windows.Forms.Panel();
            this.bOpenApilo = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.tApiUrlOauth = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.bOauthCancel = new System.Windows.Forms.Button();
            this.bOauthLogin = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.tAuthCode = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tClientSecret = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tClientId = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.gbAllSettings = new System.Windows.Forms.GroupBox();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.linkLabelToken = new System.Windows.Forms.LinkLabel();
            this.cbAppType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.bCheckToken = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.tApiBaseUrl = new System.Windows.Forms.TextBox();
            this.llApiUrlInfo = new System.Windows.Forms.LinkLabel();
            this.tLicenseKey = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.bCheckLicense = new System.Windows.Forms.Button();
            this.gbReciptSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudProductLength)).BeginInit();
            this.gbFiscalSettings.SuspendLayout();
            this.gbAdditionalSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudInterval)).BeginInit();
            this.pOauth.SuspendLayout();
            this.gbAllSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbReciptSettings
            // 
            this.gbReciptSettings.Controls.Add(this.labelSeria);
            this.gbReciptSettings.Controls.Add(this.cbReciptSeries);
            this.gbReciptSettings.Controls.Add(this.nudProductLength);
            this.gbReciptSettings.Controls.Add(this.label2);
            this.gbReciptSettings.Controls.Add(this.cbFooter);
            this.gbReciptSettings.Controls.Add(this.labelStopka);
            this.gbReciptSettings.Location = new System.Drawing.Point(6, 19);
            this.gbReciptSettings.Name = "gbReciptSettings";
            this.gbReciptSettings.Size = new System.Drawing.Size(746, 88);
            this.gbReciptSettings.TabIndex = 7;
            this.gbReciptSettings.TabStop = false;
            this.gbReciptSettings.Text = "Wydruk paragonów";
            this.gbReciptSettings.Enter += new System.EventHandler(this.gbReciptSettings_Enter);
            // 
            // labelSeria
            // 
            this.labelSeria.AutoSize = true;
            this.labelSeria.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelSeria.Location = new System.Drawing.Point(7, 22);
            this.labelSeria.Name = "labelSeria";
            this.labelSeria.Size = new System.Drawing.Size(103, 16);
            this.labelSeria.TabIndex = 32;
            this.labelSeria.Text = "Seria numeracji:";
            // 
            // cbReciptSeries
            // 
            this.cbReciptSeries.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReciptSeries.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbReciptSeries.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbReciptSeries.FormattingEnabled = true;
            this.cbReciptSeries.Location = new System.Drawing.Point(10, 41);
            this.cbReciptSeries.Name = "cbReciptSeries";
            this.cbReciptSeries.Size = new System.Drawing.Size(242, 24);
            this.cbReciptSeries.TabIndex = 33;
            // 
            // nudProductLength
            // 
            this.nudProductLength.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.nudProductLength.Location = new System.Drawing.Point(440, 41);
            this.nudProductLength.Maximum = new decimal(new int[] { 80, 0, 0, 0 });
            this.nudProductLength.Minimum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudProductLength.Name = "nudProductLength";
            this.nudProductLength.Size = new System.Drawing.Size(296, 24);
            this.nudProductLength.TabIndex = 31;
            this.nudProductLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudProductLength.Value = new decimal(new int[] { 40, 0, 0, 0 });
            this.nudProductLength.ValueChanged += new System.EventHandler(this.nudProductLength_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label2.Location = new System.Drawing.Point(437, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(299, 16);
            this.label2.TabIndex = 14;
            this.label2.Text = "Ilość znaków w towarze drukowana na paragonie:";
            // 
            // cbFooter
            // 
            this.cbFooter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFooter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbFooter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbFooter.FormattingEnabled = true;
            this.cbFooter.Location = new System.Drawing.Point(258, 42);
            this.cbFooter.Name = "cbFooter";
            this.cbFooter.Size = new System.Drawing.Size(176, 24);
            this.cbFooter.TabIndex = 11;
            // 
            // labelStopka
            // 
            this.labelStopka.AutoSize = true;
            this.labelStopka.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelStopka.Location = new System.Drawing.Point(255, 22);
            this.labelStopka.Name = "labelStopka";
            this.labelStopka.Size = new System.Drawing.Size(53, 16);
            this.labelStopka.TabIndex = 10;
            this.labelStopka.Text = "Stopka:";
            // 
            // labelLogi
            // 
            this.labelLogi.AutoSize = true;
            this.labelLogi.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelLogi.Location = new System.Drawing.Point(495, 11);
            this.labelLogi.Name = "labelLogi";
            this.labelLogi.Size = new System.Drawing.Size(83, 16);
            this.labelLogi.TabIndex = 14;
            this.labelLogi.Text = "Zapisuj Logi:";
            // 
            // cbSaveLogs
            // 
            this.cbSaveLogs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSaveLogs.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbSaveLogs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbSaveLogs.FormattingEnabled = true;
            this.cbSaveLogs.Items.AddRange(new object[] {
            "wyłączone",
            "włączone"});
            this.cbSaveLogs.Location = new System.Drawing.Point(498, 30);
            this.cbSaveLogs.Name = "cbSaveLogs";
            this.cbSaveLogs.Size = new System.Drawing.Size(113, 24);
            this.cbSaveLogs.TabIndex = 15;
            // 
            // tToken
            // 
            this.tToken.Enabled = false;
            this.tToken.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tToken.Location = new System.Drawing.Point(15, 85);
            this.tToken.Name = "tToken";
            this.tToken.Size = new System.Drawing.Size(286, 22);
            this.tToken.TabIndex = 5;
            // 
            // labelToken
            // 
            this.labelToken.AutoSize = true;
            this.labelToken.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelToken.Location = new System.Drawing.Point(12, 63);
            this.labelToken.Name = "labelToken";
            this.labelToken.Size = new System.Drawing.Size(99, 16);
            this.labelToken.TabIndex = 1;
            this.labelToken.Text = "Twój token API:";
            // 
            // lLicenseValidTo
            // 
            this.lLicenseValidTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lLicenseValidTo.ForeColor = System.Drawing.Color.Black;
            this.lLicenseValidTo.Location = new System.Drawing.Point(519, 8);
            this.lLicenseValidTo.Name = "lLicenseValidTo";
            this.lLicenseValidTo.Size = new System.Drawing.Size(254, 14);
            this.lLicenseValidTo.TabIndex = 4;
            this.lLicenseValidTo.Text = "- - - - - - - - - - -";
            this.lLicenseValidTo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gbFiscalSettings
            // 
            this.gbFiscalSettings.Controls.Add(this.lFlowControll);
            this.gbFiscalSettings.Controls.Add(this.cbComPort);
            this.gbFiscalSettings.Controls.Add(this.lConnectionTypeDescription);
            this.gbFiscalSettings.Controls.Add(this.labelProtokol);
            this.gbFiscalSettings.Controls.Add(this.buttonTestuj);
            this.gbFiscalSettings.Controls.Add(this.cbPrinterProtocol);
            this.gbFiscalSettings.Controls.Add(this.cbConnectionProtocol);
            this.gbFiscalSettings.Controls.Add(this.labelKomunikacja);
            this.gbFiscalSettings.Controls.Add(this.cbComFlowControll);
            this.gbFiscalSettings.Controls.Add(this.lConnectionTypeSub);
            this.gbFiscalSettings.Controls.Add(this.cbComSpeed);
            this.gbFiscalSettings.Controls.Add(this.tIpPort);
            this.gbFiscalSettings.Controls.Add(this.tIpAddress);
            this.gbFiscalSettings.Location = new System.Drawing.Point(6, 113);
            this.gbFiscalSettings.Name = "gbFiscalSettings";
            this.gbFiscalSettings.Size = new System.Drawing.Size(746, 87);
            this.gbFiscalSettings.TabIndex = 17;
            this.gbFiscalSettings.TabStop = false;
            this.gbFiscalSettings.Text = "Konfiguracja drukarki fiskalnej";
            // 
            // lFlowControll
            // 
            this.lFlowControll.AutoSize = true;
            this.lFlowControll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lFlowControll.Location = new System.Drawing.Point(495, 24);
            this.lFlowControll.Name = "lFlowControll";
            this.lFlowControll.Size = new System.Drawing.Size(126, 16);
            this.lFlowControll.TabIndex = 28;
            this.lFlowControll.Text = "Kontrola Przepływu:";
            this.lFlowControll.Visible = false;
            // 
            // cbComPort
            // 
            this.cbComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbComPort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbComPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbComPort.FormattingEnabled = true;
            this.cbComPort.Location = new System.Drawing.Point(245, 44);
            this.cbComPort.Name = "cbComPort";
            this.cbComPort.Size = new System.Drawing.Size(119, 24);
            this.cbComPort.TabIndex = 22;
            // 
            // lConnectionTypeDescription
            // 
            this.lConnectionTypeDescription.AutoSize = true;
            this.lConnectionTypeDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lConnectionTypeDescription.Location = new System.Drawing.Point(242, 24);
            this.lConnectionTypeDescription.Name = "lConnectionTypeDescription";
            this.lConnectionTypeDescription.Size = new System.Drawing.Size(234, 16);
            this.lConnectionTypeDescription.TabIndex = 21;
            this.lConnectionTypeDescription.Text = "Adres IP:PORT (np. 192.168.0.10:1234)";
            // 
            // labelProtokol
            // 
            this.labelProtokol.AutoSize = true;
            this.labelProtokol.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelProtokol.Location = new System.Drawing.Point(7, 25);
            this.labelProtokol.Name = "labelProtokol";
            this.labelProtokol.Size = new System.Drawing.Size(63, 16);
            this.labelProtokol.TabIndex = 17;
            this.labelProtokol.Text = "Protokół:";
            // 
            // buttonTestuj
            // 
            this.buttonTestuj.Location = new System.Drawing.Point(633, 44);
            this.buttonTestuj.Name = "buttonTestuj";
            this.buttonTestuj.Size = new System.Drawing.Size(103, 24);
            this.buttonTestuj.TabIndex = 27;
            this.buttonTestuj.Text = "Testuj";
            this.buttonTestuj.UseVisualStyleBackColor = true;
            this.buttonTestuj.Click += new System.EventHandler(this.buttonTestuj_Click);
            // 
            // cbPrinterProtocol
            // 
            this.cbPrinterProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrinterProtocol.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbPrinterProtocol.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbPrinterProtocol.FormattingEnabled = true;
            this.cbPrinterProtocol.Location = new System.Drawing.Point(10, 44);
            this.cbPrinterProtocol.Name = "cbPrinterProtocol";
            this.cbPrinterProtocol.Size = new System.Drawing.Size(97, 24);
            this.cbPrinterProtocol.TabIndex = 18;
            // 
            // cbConnectionProtocol
            // 
            this.cbConnectionProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConnectionProtocol.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbConnectionProtocol.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbConnectionProtocol.FormattingEnabled = true;
            this.cbConnectionProtocol.Items.AddRange(new object[] {
            "COM/USB",
            "TCP/IP"});
            this.cbConnectionProtocol.Location = new System.Drawing.Point(128, 44);
            this.cbConnectionProtocol.Name = "cbConnectionProtocol";
            this.cbConnectionProtocol.Size = new System.Drawing.Size(96, 24);
            this.cbConnectionProtocol.TabIndex = 20;
            // 
            // labelKomunikacja
            // 
            this.labelKomunikacja.AutoSize = true;
            this.labelKomunikacja.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelKomunikacja.Location = new System.Drawing.Point(125, 25);
            this.labelKomunikacja.Name = "labelKomunikacja";
            this.labelKomunikacja.Size = new System.Drawing.Size(87, 16);
            this.labelKomunikacja.TabIndex = 19;
            this.labelKomunikacja.Text = "Komunikacja:";
            // 
            // cbComFlowControll
            // 
            this.cbComFlowControll.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbComFlowControll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbComFlowControll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbComFlowControll.FormattingEnabled = true;
            this.cbComFlowControll.Items.AddRange(new object[] {
            "brak",
            "Xon/Xoff",
            "Rts/CTS"});
            this.cbComFlowControll.Location = new System.Drawing.Point(498, 44);
            this.cbComFlowControll.Name = "cbComFlowControll";
            this.cbComFlowControll.Size = new System.Drawing.Size(129, 24);
            this.cbComFlowControll.TabIndex = 26;
            this.cbComFlowControll.Visible = false;
            // 
            // lConnectionTypeSub
            // 
            this.lConnectionTypeSub.AutoSize = true;
            this.lConnectionTypeSub.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lConnectionTypeSub.Location = new System.Drawing.Point(384, 24);
            this.lConnectionTypeSub.Name = "lConnectionTypeSub";
            this.lConnectionTypeSub.Size = new System.Drawing.Size(68, 16);
            this.lConnectionTypeSub.TabIndex = 23;
            this.lConnectionTypeSub.Text = "Prędkość:";
            // 
            // cbComSpeed
            // 
            this.cbComSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbComSpeed.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbComSpeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbComSpeed.FormattingEnabled = true;
            this.cbComSpeed.Items.AddRange(new object[] {
            "1200",
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.cbComSpeed.Location = new System.Drawing.Point(387, 44);
            this.cbComSpeed.Name = "cbComSpeed";
            this.cbComSpeed.Size = new System.Drawing.Size(96, 24);
            this.cbComSpeed.TabIndex = 24;
            // 
            // tIpPort
            // 
            this.tIpPort.Location = new System.Drawing.Point(0, 0);
            this.tIpPort.Name = "tIpPort";
            this.tIpPort.Size = new System.Drawing.Size(100, 20);
            this.tIpPort.TabIndex = 29;
            // 
            // tIpAddress
            // 
            this.tIpAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.75F);
            this.tIpAddress.Location = new System.Drawing.Point(245, 44);
            this.tIpAddress.MaxLength = 23;
            this.tIpAddress.Name = "tIpAddress";
            this.tIpAddress.Size = new System.Drawing.Size(232, 24);
            this.tIpAddress.TabIndex = 22;
            this.tIpAddress.Leave += new System.EventHandler(this.tIpAddress_Leave);
            // 
            // bStart
            // 
            this.bStart.Enabled = false;
            this.bStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.bStart.Location = new System.Drawing.Point(15, 460);
            this.bStart.Name = "bStart";
            this.bStart.Size = new System.Drawing.Size(758, 75);
            this.bStart.TabIndex = 28;
            this.bStart.Text = "Uruchom";
            this.bStart.UseVisualStyleBackColor = true;
            this.bStart.Click += new System.EventHandler(this.bStart_Click);
            // 
            // gbAdditionalSettings
            // 
            this.gbAdditionalSettings.Controls.Add(this.cbNewSellasistDocs);
            this.gbAdditionalSettings.Controls.Add(this.cbVatExempt);
            this.gbAdditionalSettings.Controls.Add(this.cbAutostart);
            this.gbAdditionalSettings.Controls.Add(this.cbAddSkuToName);
            this.gbAdditionalSettings.Controls.Add(this.cbDontUpdateReceiptNumber);
            this.gbAdditionalSettings.Controls.Add(this.cbAlways23Vat);
            this.gbAdditionalSettings.Controls.Add(this.cbAddPtu);
            this.gbAdditionalSettings.Controls.Add(this.bShowLogs);
            this.gbAdditionalSettings.Controls.Add(this.bLogsToFile);
            this.gbAdditionalSettings.Controls.Add(this.labelLogi);
            this.gbAdditionalSettings.Controls.Add(this.cbSaveLogs);
            this.gbAdditionalSettings.Controls.Add(this.label1);
            this.gbAdditionalSettings.Controls.Add(this.nudInterval);
            this.gbAdditionalSettings.Controls.Add(this.cbMinimizeToTray);
            this.gbAdditionalSettings.Location = new System.Drawing.Point(6, 206);
            this.gbAdditionalSettings.Name = "gbAdditionalSettings";
            this.gbAdditionalSettings.Size = new System.Drawing.Size(746, 133);
            this.gbAdditionalSettings.TabIndex = 16;
            this.gbAdditionalSettings.TabStop = false;
            this.gbAdditionalSettings.Text = "Dodatkowe";
            // 
            // cbNewSellasistDocs
            // 
            this.cbNewSellasistDocs.AutoSize = true;
            this.cbNewSellasistDocs.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbNewSellasistDocs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbNewSellasistDocs.Location = new System.Drawing.Point(548, 95);
            this.cbNewSellasistDocs.Name = "cbNewSellasistDocs";
            this.cbNewSellasistDocs.Size = new System.Drawing.Size(184, 20);
            this.cbNewSellasistDocs.TabIndex = 40;
            this.cbNewSellasistDocs.Text = "Nowe dokumenty Sellasist";
            this.cbNewSellasistDocs.UseVisualStyleBackColor = true;
            this.cbNewSellasistDocs.CheckedChanged += new System.EventHandler(this.cbNewSellasistDocs_CheckedChanged);
            // 
            // cbVatExempt
            // 
            this.cbVatExempt.AutoSize = true;
            this.cbVatExempt.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbVatExempt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbVatExempt.Location = new System.Drawing.Point(607, 69);
            this.cbVatExempt.Name = "cbVatExempt";
            this.cbVatExempt.Size = new System.Drawing.Size(125, 20);
            this.cbVatExempt.TabIndex = 39;
            this.cbVatExempt.Text = "Zwolniony z VAT";
            this.cbVatExempt.UseVisualStyleBackColor = true;
            this.cbVatExempt.CheckedChanged += new System.EventHandler(this.cbVatExempt_CheckedChanged);
            // 
            // cbAutostart
            // 
            this.cbAutostart.AutoSize = true;
            this.cbAutostart.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAutostart.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbAutostart.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.cbAutostart.Location = new System.Drawing.Point(162, 95);
            this.cbAutostart.Name = "cbAutostart";
            this.cbAutostart.Size = new System.Drawing.Size(315, 22);
            this.cbAutostart.TabIndex = 36;
            this.cbAutostart.Text = "Uruchom aplikację po starcie systemu";
            this.cbAutostart.UseVisualStyleBackColor = true;
            this.cbAutostart.CheckedChanged += new System.EventHandler(this.cbAutostart_CheckedChanged);
            // 
            // cbAddSkuToName
            // 
            this.cbAddSkuToName.AutoSize = true;
            this.cbAddSkuToName.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAddSkuToName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbAddSkuToName.Location = new System.Drawing.Point(6, 69);
            this.cbAddSkuToName.Name = "cbAddSkuToName";
            this.cbAddSkuToName.Size = new System.Drawing.Size(174, 20);
            this.cbAddSkuToName.TabIndex = 35;
            this.cbAddSkuToName.Text = "Dodaj SKU przed Nazwę";
            this.cbAddSkuToName.UseVisualStyleBackColor = true;
            this.cbAddSkuToName.CheckedChanged += new System.EventHandler(this.cbAddSkuToName_CheckedChanged);
            // 
            // cbDontUpdateReceiptNumber
            // 
            this.cbDontUpdateReceiptNumber.AutoSize = true;
            this.cbDontUpdateReceiptNumber.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbDontUpdateReceiptNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbDontUpdateReceiptNumber.Location = new System.Drawing.Point(224, 69);
            this.cbDontUpdateReceiptNumber.Name = "cbDontUpdateReceiptNumber";
            this.cbDontUpdateReceiptNumber.Size = new System.Drawing.Size(252, 20);
            this.cbDontUpdateReceiptNumber.TabIndex = 34;
            this.cbDontUpdateReceiptNumber.Text = "Nie zmieniaj numeru paragonu w OMS";
            this.cbDontUpdateReceiptNumber.UseVisualStyleBackColor = true;
            this.cbDontUpdateReceiptNumber.CheckedChanged += new System.EventHandler(this.cbDontUpdateReceiptNumber_CheckedChanged);
            // 
            // cbAlways23Vat
            // 
            this.cbAlways23Vat.AutoSize = true;
            this.cbAlways23Vat.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAlways23Vat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbAlways23Vat.ForeColor = System.Drawing.Color.Red;
            this.cbAlways23Vat.Location = new System.Drawing.Point(220, 43);
            this.cbAlways23Vat.Name = "cbAlways23Vat";
            this.cbAlways23Vat.Size = new System.Drawing.Size(256, 20);
            this.cbAlways23Vat.TabIndex = 33;
            this.cbAlways23Vat.Text = "Wystawiaj WSZYSTKO ze stawką 23%";
            this.cbAlways23Vat.UseVisualStyleBackColor = true;
            this.cbAlways23Vat.CheckedChanged += new System.EventHandler(this.cbAlways23Vat_CheckedChanged);
            // 
            // cbAddPtu
            // 
            this.cbAddPtu.AutoSize = true;
            this.cbAddPtu.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAddPtu.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbAddPtu.Location = new System.Drawing.Point(6, 44);
            this.cbAddPtu.Name = "cbAddPtu";
            this.cbAddPtu.Size = new System.Drawing.Size(153, 20);
            this.cbAddPtu.TabIndex = 32;
            this.cbAddPtu.Text = "Dodaj PTU do nazwy";
            this.cbAddPtu.UseVisualStyleBackColor = true;
            this.cbAddPtu.CheckedChanged += new System.EventHandler(this.cbAddPtu_CheckedChanged);
            // 
            // bShowLogs
            // 
            this.bShowLogs.Location = new System.Drawing.Point(620, 40);
            this.bShowLogs.Name = "bShowLogs";
            this.bShowLogs.Size = new System.Drawing.Size(112, 24);
            this.bShowLogs.TabIndex = 31;
            this.bShowLogs.Text = "Pokaż Logi";
            this.bShowLogs.UseVisualStyleBackColor = true;
            this.bShowLogs.Click += new System.EventHandler(this.bShowLogs_Click);
            // 
            // bLogsToFile
            // 
            this.bLogsToFile.Location = new System.Drawing.Point(620, 11);
            this.bLogsToFile.Name = "bLogsToFile";
            this.bLogsToFile.Size = new System.Drawing.Size(112, 24);
            this.bLogsToFile.TabIndex = 29;
            this.bLogsToFile.Text = "Zapisz logi do pliku";
            this.bLogsToFile.UseVisualStyleBackColor = true;
            this.bLogsToFile.Click += new System.EventHandler(this.bLogsToFile_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new System.Drawing.Point(174, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(244, 16);
            this.label1.TabIndex = 29;
            this.label1.Text = "Czas między zapytaniami o paragon (s):";
            // 
            // nudInterval
            // 
            this.nudInterval.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.nudInterval.Location = new System.Drawing.Point(425, 16);
            this.nudInterval.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.nudInterval.Name = "nudInterval";
            this.nudInterval.Size = new System.Drawing.Size(52, 22);
            this.nudInterval.TabIndex = 30;
            this.nudInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudInterval.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.nudInterval.ValueChanged += new System.EventHandler(this.nudInterval_ValueChanged);
            // 
            // cbMinimizeToTray
            // 
            this.cbMinimizeToTray.AutoSize = true;
            this.cbMinimizeToTray.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbMinimizeToTray.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbMinimizeToTray.Location = new System.Drawing.Point(6, 17);
            this.cbMinimizeToTray.Name = "cbMinimizeToTray";
            this.cbMinimizeToTray.Size = new System.Drawing.Size(146, 20);
            this.cbMinimizeToTray.TabIndex = 0;
            this.cbMinimizeToTray.Text = "Minimalizuj do traya:";
            this.cbMinimizeToTray.UseVisualStyleBackColor = true;
            this.cbMinimizeToTray.CheckedChanged += new System.EventHandler(this.cbMinimizeToTray_CheckedChanged);
            // 
            // pOauth
            // 
            this.pOauth.Controls.Add(this.bOpenApilo);
            this.pOauth.Controls.Add(this.linkLabel1);
            this.pOauth.Controls.Add(this.tApiUrlOauth);
            this.pOauth.Controls.Add(this.label12);
            this.pOauth.Controls.Add(this.bOauthCancel);
            this.pOauth.Controls.Add(this.bOauthLogin);
            this.pOauth.Controls.Add(this.label11);
            this.pOauth.Controls.Add(this.tAuthCode);
            this.pOauth.Controls.Add(this.label10);
            this.pOauth.Controls.Add(this.tClientSecret);
            this.pOauth.Controls.Add(this.label9);
            this.pOauth.Controls.Add(this.tClientId);
            this.pOauth.Controls.Add(this.label6);
            this.pOauth.Location = new System.Drawing.Point(735, 513);
            this.pOauth.Name = "pOauth";
            this.pOauth.Size = new System.Drawing.Size(765, 524);
            this.pOauth.TabIndex = 38;
            // 
            // bOpenApilo
            // 
            this.bOpenApilo.BackColor = System.Drawing.Color.PaleTurquoise;
            this.bOpenApilo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOpenApilo.Location = new System.Drawing.Point(178, 165);
            this.bOpenApilo.Name = "bOpenApilo";
            this.bOpenApilo.Size = new System.Drawing.Size(412, 24);
            this.bOpenApilo.TabIndex = 51;
            this.bOpenApilo.Text = "Przejdź do Apilo";
            this.bOpenApilo.UseVisualStyleBackColor = false;
            this.bOpenApilo.Click += new System.EventHandler(this.bOpenApilo_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.linkLabel1.Location = new System.Drawing.Point(175, 124);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(95, 19);
            this.linkLabel1.TabIndex = 50;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "(jaki mam adres?)";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llApiUrlInfo_LinkClicked);
            // 
            // tApiUrlOauth
            // 
            this.tApiUrlOauth.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tApiUrlOauth.Location = new System.Drawing.Point(314, 140);
            this.tApiUrlOauth.Name = "tApiUrlOauth";
            this.tApiUrlOauth.Size = new System.Drawing.Size(276, 22);
            this.tApiUrlOauth.TabIndex = 49;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label12.Location = new System.Drawing.Point(175, 143);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(133, 16);
            this.label12.TabIndex = 48;
            this.label12.Text = "Adres API (endpoint):";
            // 
            // bOauthCancel
            // 
            this.bOauthCancel.BackColor = System.Drawing.Color.OrangeRed;
            this.bOauthCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOauthCancel.Location = new System.Drawing.Point(177, 278);
            this.bOauthCancel.Name = "bOauthCancel";
            this.bOauthCancel.Size = new System.Drawing.Size(103, 24);
            this.bOauthCancel.TabIndex = 47;
            this.bOauthCancel.Text = "Anuluj";
            this.bOauthCancel.UseVisualStyleBackColor = false;
            this.bOauthCancel.Click += new System.EventHandler(this.bOauthCancel_Click);
            // 
            // bOauthLogin
            // 
            this.bOauthLogin.BackColor = System.Drawing.Color.Lime;
            this.bOauthLogin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOauthLogin.Location = new System.Drawing.Point(487, 279);
            this.bOauthLogin.Name = "bOauthLogin";
            this.bOauthLogin.Size = new System.Drawing.Size(103, 24);
            this.bOauthLogin.TabIndex = 46;
            this.bOauthLogin.Text = "Zaloguj";
            this.bOauthLogin.UseVisualStyleBackColor = false;
            this.bOauthLogin.Click += new System.EventHandler(this.bOauthLogin_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label11.ForeColor = System.Drawing.Color.ForestGreen;
            this.label11.Location = new System.Drawing.Point(172, 254);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(101, 16);
            this.label11.TabIndex = 44;
            this.label11.Text = "Kod autoryzacji:";
            // 
            // tAuthCode
            // 
            this.tAuthCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tAuthCode.Location = new System.Drawing.Point(314, 251);
            this.tAuthCode.Name = "tAuthCode";
            this.tAuthCode.Size = new System.Drawing.Size(276, 22);
            this.tAuthCode.TabIndex = 45;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label10.ForeColor = System.Drawing.Color.ForestGreen;
            this.label10.Location = new System.Drawing.Point(172, 226);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(85, 16);
            this.label10.TabIndex = 42;
            this.label10.Text = "Client Secret:";
            // 
            // tClientSecret
            // 
            this.tClientSecret.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tClientSecret.Location = new System.Drawing.Point(314, 223);
            this.tClientSecret.Name = "tClientSecret";
            this.tClientSecret.Size = new System.Drawing.Size(276, 22);
            this.tClientSecret.TabIndex = 43;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label9.ForeColor = System.Drawing.Color.ForestGreen;
            this.label9.Location = new System.Drawing.Point(172, 198);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(59, 16);
            this.label9.TabIndex = 40;
            this.label9.Text = "Client ID:";
            // 
            // tClientId
            // 
            this.tClientId.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tClientId.Location = new System.Drawing.Point(314, 195);
            this.tClientId.Name = "tClientId";
            this.tClientId.Size = new System.Drawing.Size(276, 22);
            this.tClientId.TabIndex = 41;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label6.Location = new System.Drawing.Point(175, 4);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(415, 112);
            this.label6.TabIndex = 37;
            this.label6.Text = resources.GetString("label6.Text");
            // 
            // gbAllSettings
            // 
            this.gbAllSettings.Controls.Add(this.gbReciptSettings);
            this.gbAllSettings.Controls.Add(this.gbAdditionalSettings);
            this.gbAllSettings.Controls.Add(this.gbFiscalSettings);
            this.gbAllSettings.Enabled = false;
            this.gbAllSettings.Location = new System.Drawing.Point(15, 109);
            this.gbAllSettings.Name = "gbAllSettings";
            this.gbAllSettings.Size = new System.Drawing.Size(758, 345);
            this.gbAllSettings.TabIndex = 29;
            this.gbAllSettings.TabStop = false;
            this.gbAllSettings.Text = "Ustawienia";
            // 
            // notifyIcon
            // 
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon.BalloonTipText = "FenteBex";
            this.notifyIcon.BalloonTipTitle = "FenteBex";
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Fiskalizacja paragonów uruchomiona w tle";
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // linkLabelToken
            // 
            this.linkLabelToken.Enabled = false;
            this.linkLabelToken.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.linkLabelToken.Location = new System.Drawing.Point(117, 64);
            this.linkLabelToken.Name = "linkLabelToken";
            this.linkLabelToken.Size = new System.Drawing.Size(77, 19);
            this.linkLabelToken.TabIndex = 18;
            this.linkLabelToken.TabStop = true;
            this.linkLabelToken.Text = "(jak pobrać?)";
            this.linkLabelToken.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelToken_LinkClicked);
            // 
            // cbAppType
            // 
            this.cbAppType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAppType.FormattingEnabled = true;
            this.cbAppType.Location = new System.Drawing.Point(134, 8);
            this.cbAppType.Name = "cbAppType";
            this.cbAppType.Size = new System.Drawing.Size(167, 21);
            this.cbAppType.TabIndex = 30;
            this.cbAppType.SelectedIndexChanged += new System.EventHandler(this.cbAppType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label3.Location = new System.Drawing.Point(11, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(117, 16);
            this.label3.TabIndex = 31;
            this.label3.Text = "Wybierz aplikację:";
            // 
            // bCheckToken
            // 
            this.bCheckToken.BackColor = System.Drawing.Color.GreenYellow;
            this.bCheckToken.Enabled = false;
            this.bCheckToken.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCheckToken.Location = new System.Drawing.Point(670, 84);
            this.bCheckToken.Name = "bCheckToken";
            this.bCheckToken.Size = new System.Drawing.Size(103, 24);
            this.bCheckToken.TabIndex = 30;
            this.bCheckToken.Text = "Sprawdź token";
            this.bCheckToken.UseVisualStyleBackColor = false;
            this.bCheckToken.Click += new System.EventHandler(this.bCheckToken_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label4.Location = new System.Drawing.Point(313, 63);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(89, 16);
            this.label4.TabIndex = 32;
            this.label4.Text = "Adres sklepu:";
            // 
            // tApiBaseUrl
            // 
            this.tApiBaseUrl.Enabled = false;
            this.tApiBaseUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tApiBaseUrl.Location = new System.Drawing.Point(316, 85);
            this.tApiBaseUrl.Name = "tApiBaseUrl";
            this.tApiBaseUrl.Size = new System.Drawing.Size(286, 22);
            this.tApiBaseUrl.TabIndex = 33;
            // 
            // llApiUrlInfo
            // 
            this.llApiUrlInfo.Enabled = false;
            this.llApiUrlInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.llApiUrlInfo.Location = new System.Drawing.Point(400, 64);
            this.llApiUrlInfo.Name = "llApiUrlInfo";
            this.llApiUrlInfo.Size = new System.Drawing.Size(104, 19);
            this.llApiUrlInfo.TabIndex = 34;
            this.llApiUrlInfo.TabStop = true;
            this.llApiUrlInfo.Text = "(jaki mam adres?)";
            this.llApiUrlInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llApiUrlInfo_LinkClicked);
            // 
            // tLicenseKey
            // 
            this.tLicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.tLicenseKey.Location = new System.Drawing.Point(174, 35);
            this.tLicenseKey.Name = "tLicenseKey";
            this.tLicenseKey.Size = new System.Drawing.Size(490, 22);
            this.tLicenseKey.TabIndex = 35;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label5.Location = new System.Drawing.Point(12, 38);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(163, 16);
            this.label5.TabIndex = 36;
            this.label5.Text = "Klucz licencyjny AB Fiscal:";
            // 
            // bCheckLicense
            // 
            this.bCheckLicense.BackColor = System.Drawing.Color.Lime;
            this.bCheckLicense.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCheckLicense.Location = new System.Drawing.Point(670, 34);
            this.bCheckLicense.Name = "bCheckLicense";
            this.bCheckLicense.Size = new System.Drawing.Size(103, 24);
            this.bCheckLicense.TabIndex = 37;
            this.bCheckLicense.Text = "Sprawdź licencję";
            this.bCheckLicense.UseVisualStyleBackColor = false;
            this.bCheckLicense.Click += new System.EventHandler(this.bCheckLicense_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(787, 544);
            this.Controls.Add(this.pOauth);
            this.Controls.Add(this.bCheckLicense);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.tLicenseKey);
            this.Controls.Add(this.llApiUrlInfo);
            this.Controls.Add(this.tApiBaseUrl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.bCheckToken);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbAppType);
            this.Controls.Add(this.linkLabelToken);
            this.Controls.Add(this.gbAllSettings);
            this.Controls.Add(this.bStart);
            this.Controls.Add(this.labelToken);
            this.Controls.Add(this.tToken);
            this.Controls.Add(this.lLicenseValidTo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AB Fiscal";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.gbReciptSettings.ResumeLayout(false);
            this.gbReciptSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudProductLength)).EndInit();
            this.gbFiscalSettings.ResumeLayout(false);
            this.gbFiscalSettings.PerformLayout();
            this.gbAdditionalSettings.ResumeLayout(false);
            this.gbAdditionalSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudInterval)).EndInit();
            this.pOauth.ResumeLayout(false);
            this.pOauth.PerformLayout();
            this.gbAllSettings.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox gbReciptSettings;
        private System.Windows.Forms.Label labelLogi;
        private System.Windows.Forms.ComboBox cbSaveLogs;
        private System.Windows.Forms.ComboBox cbFooter;
        private System.Windows.Forms.Label labelStopka;
        private System.Windows.Forms.TextBox tToken;
        private System.Windows.Forms.Label labelToken;
        private System.Windows.Forms.Label lLicenseValidTo;
        private System.Windows.Forms.GroupBox gbFiscalSettings;
        private System.Windows.Forms.Label lConnectionTypeDescription;
        private System.Windows.Forms.Label labelProtokol;
        private System.Windows.Forms.Button buttonTestuj;
        private System.Windows.Forms.ComboBox cbPrinterProtocol;
        private System.Windows.Forms.ComboBox cbConnectionProtocol;
        private System.Windows.Forms.Label labelKomunikacja;
        private System.Windows.Forms.TextBox tIpAddress;
        private System.Windows.Forms.ComboBox cbComFlowControll;
        private System.Windows.Forms.Label lConnectionTypeSub;
        private System.Windows.Forms.ComboBox cbComSpeed;
        private System.Windows.Forms.ComboBox cbComPort;
        private System.Windows.Forms.Label lFlowControll;
        private System.Windows.Forms.TextBox tIpPort;
        private System.Windows.Forms.Button bStart;
        private System.Windows.Forms.GroupBox gbAdditionalSettings;
        private System.Windows.Forms.CheckBox cbMinimizeToTray;
        private System.Windows.Forms.GroupBox gbAllSettings;
        private System.Windows.Forms.NumericUpDown nudInterval;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.Button bLogsToFile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nudProductLength;
        private System.Windows.Forms.LinkLabel linkLabelToken;
        private System.Windows.Forms.ComboBox cbAppType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button bCheckToken;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tApiBaseUrl;
        private System.Windows.Forms.LinkLabel llApiUrlInfo;
        private System.Windows.Forms.TextBox tLicenseKey;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button bCheckLicense;
        private System.Windows.Forms.Panel pOauth;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button bOauthCancel;
        private System.Windows.Forms.Button bOauthLogin;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox tAuthCode;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tClientSecret;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tClientId;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.TextBox tApiUrlOauth;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label labelSeria;
        private System.Windows.Forms.ComboBox cbReciptSeries;
        private System.Windows.Forms.Button bOpenApilo;
        private System.Windows.Forms.Button bShowLogs;
        private System.Windows.Forms.CheckBox cbAddPtu;
        private System.Windows.Forms.CheckBox cbAlways23Vat;
        private System.Windows.Forms.CheckBox cbDontUpdateReceiptNumber;
        private System.Windows.Forms.CheckBox cbAddSkuToName;
        private System.Windows.Forms.CheckBox cbAutostart;
        private System.Windows.Forms.CheckBox cbVatExempt;
        private System.Windows.Forms.CheckBox cbNewSellasistDocs;
    }
}

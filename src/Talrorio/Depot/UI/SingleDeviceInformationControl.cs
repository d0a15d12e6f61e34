/*
 * Panel for operating the selected key cabinet through the DepotETHBasic singleton. Every button
 * runs its work through RunDeviceAction, which shows the wait cursor, passes any exception to
 * HandleException and then enables the buttons according to _connected. Connect takes its host
 * from FrmMain.deviceList at FrmMain.activeDeviceNumber, so the main window must set that index
 * first. Results go to the code list, to the serial label or, through ProtocolRead, to the main
 * window.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using Talrorio.Depot.App;
using Talrorio.Depot.App.Serialization;
using Talrorio.Depot.BO;

namespace Talrorio.Depot.UI
{
    /// <summary>
    /// Bedienung des gewählten Schlüsselautomaten: Verbindung, Codes, Datum und Uhrzeit,
    /// Protokoll, Seriennummer und Werkseinstellungen
    /// </summary>
    public class SingleDeviceInformationControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Gesetzt, solange Datum und Uhrzeit am Depot gesetzt werden; DepotCommand.BuiltCommand
        /// sendet dann das aktuelle Datum als Parameter
        /// </summary>
        public static bool setDateTimeFlag;

        /// <summary>
        /// Wird mit dem Protokoll ausgelöst, wenn es sich durch das Auslesen geändert hat
        /// </summary>
        public event Action<IEnumerable<ProtocolEntry>> ProtocolRead;

        /// <summary>
        /// Zeigt einen Fehler an, ohne Zuweisung als MessageBox
        /// </summary>
        public SingleDeviceInformationControlHandleException HandleException { get; set; }

        /// <summary>
        /// The only input to UpdateButtons. It is set from the result of the connect attempt and
        /// cleared by Disconnect.
        /// </summary>
        private bool _connected;

        #endregion

        #region .ctor

        public SingleDeviceInformationControl()
        {
            InitializeComponent();
            // Caps typed input at the configured code length. A non-numeric setting throws here,
            // while the control is being built.
            _tbCode.MaxLength = APP_CONFIG.CodeDigitSize;
            HandleException = ShowException;
            // Starts in the disconnected state, with only Connect enabled.
            UpdateButtons();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Beendet eine offene Verbindung zum Schlüsselautomaten
        /// </summary>
        public void Disconnect()
        {
            // StopConWithDevice is called only for a connection this control opened. FrmMain calls
            // Disconnect on every device change, so when nothing is open this just resets the
            // view.
            if (_connected)
                DepotETHBasic.Instance.StopConWithDevice();
            _connected = false;
            _lvCodes.Items.Clear();
            _lblSerialNumber.Text = "";
            UpdateButtons();
        }

        #endregion

        #region Private methods

        private void ShowException(Exception ex)
        {
            MessageBox.Show(ex.Message, @"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Führt eine Aktion am Depot aus; Fehler gehen an HandleException
        /// </summary>
        private void RunDeviceAction(Action action)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                action();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Runs after a failure as well, so a connect that throws still leaves the buttons
                // matching _connected.
                Cursor = Cursors.Default;
                UpdateButtons();
            }
        }

        private void UpdateButtons()
        {
            _btnConnect.Enabled = !_connected;
            // Device commands are enabled exactly while connected. A new button that is not added
            // to this array keeps the Enabled value the designer gave it.
            foreach (var button in new[] { _btnDisconnect, _btnReadCodes, _btnSetCode, _btnSetDateTime, _btnReadProtocol, _btnNewSerialNumber, _btnFactorySettings })
                button.Enabled = _connected;
            _lblStatus.Text = _connected ? "Verbunden" : "Nicht verbunden";
        }

        private void ShowSerialKey()
        {
            // Shows the configured serialKey value for the active index (serialKey0, serialKey1,
            // ...), not a value read from the device.
            _lblSerialNumber.Text = ConfigurationManager.AppSettings["serialKey" + FrmMain.activeDeviceNumber];
        }

        #endregion

        #region events

        private void BtnConnect_Click(object sender, EventArgs e)
        {
            RunDeviceAction(() =>
            {
                // With no hosts configured the list is empty and this indexer throws, which
                // RunDeviceAction reports as an error.
                string dnsName = FrmMain.deviceList[FrmMain.activeDeviceNumber];
                // _connected is assigned before the check, so a failed attempt leaves it false
                // before the exception reaches HandleException.
                _connected = DepotETHBasic.Instance.CreateConWithDevice(dnsName);
                if (!_connected)
                    throw new Exception("Es konnte keine Verbindung zum Schlüsselautomaten " + dnsName + " aufgebaut werden.");
                ShowSerialKey();
            });
        }

        private void BtnDisconnect_Click(object sender, EventArgs e)
        {
            RunDeviceAction(Disconnect);
        }

        private void BtnReadCodes_Click(object sender, EventArgs e)
        {
            RunDeviceAction(() =>
            {
                PinCodeStorage pinCodes = DepotETHBasic.Instance.QueryPincodes();
                _lvCodes.Items.Clear();
                foreach (PinCode pin in pinCodes.PinCodes)
                    _lvCodes.Items.Add(new ListViewItem(new[] { pin.BoxNr, pin.PIN }));
                // Raises ProtocolRead with the entries cached in GlobalProtocolSerializer, not
                // with anything returned by QueryPincodes.
                ProtocolRead?.Invoke(GlobalProtocolSerializer.GlobalProtocolEntries);
            });
        }

        private void BtnSetCode_Click(object sender, EventArgs e)
        {
            RunDeviceAction(() =>
            {
                // The box number and code go to the device exactly as typed, with no check here.
                if (!DepotETHBasic.Instance.SetCode(_tbBoxNr.Text, _tbCode.Text))
                    throw new Exception("Der Code konnte nicht gesetzt werden.");
            });
        }

        private void BtnSetDateTime_Click(object sender, EventArgs e)
        {
            RunDeviceAction(() =>
            {
                // The flag must be set before SetDateTime builds its command. The finally block
                // resets it, so a failure cannot leave later commands carrying the date.
                setDateTimeFlag = true;
                try
                {
                    if (!DepotETHBasic.Instance.SetDateTime())
                        throw new Exception("Datum und Uhrzeit konnten nicht gesetzt werden.");
                }
                finally
                {
                    setDateTimeFlag = false;
                }
            });
        }

        private void BtnReadProtocol_Click(object sender, EventArgs e)
        {
            RunDeviceAction(() =>
            {
                List<ProtocolEntry> entries = DepotETHBasic.Instance.QueryProtocol();
                // Only null counts as failure. An empty list is still raised and clears the shown
                // protocol.
                if (entries == null)
                    throw new Exception("Das Protokoll konnte nicht ausgelesen werden.");
                ProtocolRead?.Invoke(entries);
            });
        }

        private void BtnNewSerialNumber_Click(object sender, EventArgs e)
        {
            RunDeviceAction(() =>
            {
                string serialNumber = DepotETHBasic.Instance.SetNewRandomSerialNumber();
                // An empty string marks failure. Otherwise the label keeps the new number until a
                // connect or reset shows the configured one again.
                if (serialNumber == "")
                    throw new Exception("Die Seriennummer konnte nicht gesetzt werden.");
                _lblSerialNumber.Text = serialNumber;
            });
        }

        private void BtnFactorySettings_Click(object sender, EventArgs e)
        {
            RunDeviceAction(() =>
            {
                if (!DepotETHBasic.Instance.ResetToFactorySettings())
                    throw new Exception("Der Schlüsselautomat konnte nicht zurückgesetzt werden.");
                // After a reset the listed codes no longer apply, so the list is cleared and the
                // label goes back to the configured serial key.
                _lvCodes.Items.Clear();
                ShowSerialKey();
            });
        }

        #endregion

        #region Windows Designer generated code

        private void InitializeComponent()
        {
            _lblStatus = new Label();
            _btnConnect = new Button();
            _btnDisconnect = new Button();
            _btnReadCodes = new Button();
            _lblBoxNr = new Label();
            _tbBoxNr = new TextBox();
            _lblCode = new Label();
            _tbCode = new TextBox();
            _btnSetCode = new Button();
            _btnSetDateTime = new Button();
            _btnReadProtocol = new Button();
            _btnNewSerialNumber = new Button();
            _lblSerialNumber = new Label();
            _btnFactorySettings = new Button();
            _lvCodes = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            SuspendLayout();
            // 
            // _lblStatus
            // 
            _lblStatus.AutoSize = true;
            _lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            _lblStatus.ForeColor = System.Drawing.Color.Gray;
            _lblStatus.Location = new System.Drawing.Point(10, 10);
            _lblStatus.Name = "_lblStatus";
            // 
            // _btnConnect
            // 
            _btnConnect.Location = new System.Drawing.Point(10, 35);
            _btnConnect.Name = "_btnConnect";
            _btnConnect.Size = new System.Drawing.Size(160, 28);
            _btnConnect.TabIndex = 0;
            _btnConnect.Text = "Verbinden";
            _btnConnect.Click += BtnConnect_Click;
            // 
            // _btnDisconnect
            // 
            _btnDisconnect.Location = new System.Drawing.Point(180, 35);
            _btnDisconnect.Name = "_btnDisconnect";
            _btnDisconnect.Size = new System.Drawing.Size(160, 28);
            _btnDisconnect.TabIndex = 1;
            _btnDisconnect.Text = "Trennen";
            _btnDisconnect.Click += BtnDisconnect_Click;
            // 
            // _btnReadCodes
            // 
            _btnReadCodes.Location = new System.Drawing.Point(10, 70);
            _btnReadCodes.Name = "_btnReadCodes";
            _btnReadCodes.Size = new System.Drawing.Size(160, 28);
            _btnReadCodes.TabIndex = 2;
            _btnReadCodes.Text = "Codes auslesen";
            _btnReadCodes.Click += BtnReadCodes_Click;
            // 
            // _lblBoxNr
            // 
            _lblBoxNr.AutoSize = true;
            _lblBoxNr.Location = new System.Drawing.Point(10, 111);
            _lblBoxNr.Name = "_lblBoxNr";
            _lblBoxNr.Text = "Fach:";
            // 
            // _tbBoxNr
            // 
            _tbBoxNr.Location = new System.Drawing.Point(50, 108);
            _tbBoxNr.MaxLength = 2;
            _tbBoxNr.Name = "_tbBoxNr";
            _tbBoxNr.Size = new System.Drawing.Size(40, 20);
            _tbBoxNr.TabIndex = 3;
            // 
            // _lblCode
            // 
            _lblCode.AutoSize = true;
            _lblCode.Location = new System.Drawing.Point(100, 111);
            _lblCode.Name = "_lblCode";
            _lblCode.Text = "Code:";
            // 
            // _tbCode
            // 
            _tbCode.Location = new System.Drawing.Point(145, 108);
            _tbCode.Name = "_tbCode";
            _tbCode.Size = new System.Drawing.Size(70, 20);
            _tbCode.TabIndex = 4;
            // 
            // _btnSetCode
            // 
            _btnSetCode.Location = new System.Drawing.Point(225, 105);
            _btnSetCode.Name = "_btnSetCode";
            _btnSetCode.Size = new System.Drawing.Size(115, 28);
            _btnSetCode.TabIndex = 5;
            _btnSetCode.Text = "Code setzen";
            _btnSetCode.Click += BtnSetCode_Click;
            // 
            // _btnSetDateTime
            // 
            _btnSetDateTime.Location = new System.Drawing.Point(10, 140);
            _btnSetDateTime.Name = "_btnSetDateTime";
            _btnSetDateTime.Size = new System.Drawing.Size(160, 28);
            _btnSetDateTime.TabIndex = 6;
            _btnSetDateTime.Text = "Datum/Uhrzeit setzen";
            _btnSetDateTime.Click += BtnSetDateTime_Click;
            // 
            // _btnReadProtocol
            // 
            _btnReadProtocol.Location = new System.Drawing.Point(180, 140);
            _btnReadProtocol.Name = "_btnReadProtocol";
            _btnReadProtocol.Size = new System.Drawing.Size(160, 28);
            _btnReadProtocol.TabIndex = 7;
            _btnReadProtocol.Text = "Protokoll auslesen";
            _btnReadProtocol.Click += BtnReadProtocol_Click;
            // 
            // _btnNewSerialNumber
            // 
            _btnNewSerialNumber.Location = new System.Drawing.Point(10, 175);
            _btnNewSerialNumber.Name = "_btnNewSerialNumber";
            _btnNewSerialNumber.Size = new System.Drawing.Size(160, 28);
            _btnNewSerialNumber.TabIndex = 8;
            _btnNewSerialNumber.Text = "Neue Seriennummer";
            _btnNewSerialNumber.Click += BtnNewSerialNumber_Click;
            // 
            // _lblSerialNumber
            // 
            _lblSerialNumber.AutoSize = true;
            _lblSerialNumber.Location = new System.Drawing.Point(180, 182);
            _lblSerialNumber.Name = "_lblSerialNumber";
            // 
            // _btnFactorySettings
            // 
            _btnFactorySettings.Location = new System.Drawing.Point(10, 210);
            _btnFactorySettings.Name = "_btnFactorySettings";
            _btnFactorySettings.Size = new System.Drawing.Size(160, 28);
            _btnFactorySettings.TabIndex = 9;
            _btnFactorySettings.Text = "Werkseinstellungen";
            _btnFactorySettings.Click += BtnFactorySettings_Click;
            // 
            // _lvCodes
            // 
            _lvCodes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _lvCodes.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            _lvCodes.FullRowSelect = true;
            _lvCodes.GridLines = true;
            _lvCodes.Location = new System.Drawing.Point(10, 250);
            _lvCodes.Name = "_lvCodes";
            _lvCodes.Size = new System.Drawing.Size(330, 360);
            _lvCodes.TabIndex = 10;
            _lvCodes.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Fach";
            columnHeader1.Width = 80;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Code";
            columnHeader2.Width = 120;
            // 
            // SingleDeviceInformationControl
            // 
            Controls.Add(_lblStatus);
            Controls.Add(_btnConnect);
            Controls.Add(_btnDisconnect);
            Controls.Add(_btnReadCodes);
            Controls.Add(_lblBoxNr);
            Controls.Add(_tbBoxNr);
            Controls.Add(_lblCode);
            Controls.Add(_tbCode);
            Controls.Add(_btnSetCode);
            Controls.Add(_btnSetDateTime);
            Controls.Add(_btnReadProtocol);
            Controls.Add(_btnNewSerialNumber);
            Controls.Add(_lblSerialNumber);
            Controls.Add(_btnFactorySettings);
            Controls.Add(_lvCodes);
            Name = "SingleDeviceInformationControl";
            Size = new System.Drawing.Size(350, 620);
            ResumeLayout(false);
            PerformLayout();
        }

        private Label _lblStatus;
        private Button _btnConnect;
        private Button _btnDisconnect;
        private Button _btnReadCodes;
        private Label _lblBoxNr;
        private TextBox _tbBoxNr;
        private Label _lblCode;
        private TextBox _tbCode;
        private Button _btnSetCode;
        private Button _btnSetDateTime;
        private Button _btnReadProtocol;
        private Button _btnNewSerialNumber;
        private Label _lblSerialNumber;
        private Button _btnFactorySettings;
        private ListView _lvCodes;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        #endregion
    }
}

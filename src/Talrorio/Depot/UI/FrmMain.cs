/*
 * Main window: loads host names from numbered appSettings into the static deviceList and the combo
 * box, and shows in ProtocolList each protocol that SingleDeviceInformationControl reports through
 * ProtocolRead. The static activeDeviceNumber and deviceList are the shared state the device
 * control reads when it connects. Changing the device disconnects, empties the
 * GlobalProtocolSerializer cache and shows what that cache then holds.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using Talrorio.Depot.App.Serialization;
using Talrorio.Depot.BO;

namespace Talrorio.Depot.UI
{
    /// <summary>
    /// Hauptfenster: Auswahl des Schlüsselautomaten, seine Bedienung und sein Protokoll
    /// </summary>
    public class FrmMain : Form
    {
        #region Fields

        /// <summary>
        /// Index des gewählten Schlüsselautomaten in deviceList
        /// </summary>
        public static int activeDeviceNumber;

        /// <summary>
        /// Die Hostnamen der Schlüsselautomaten aus den appSettings DnsHostname0, DnsHostname1, ...
        /// </summary>
        public static List<string> deviceList = new List<string>();

        #endregion

        #region .ctor

        public FrmMain()
        {
            InitializeComponent();

            // deviceList is static, so without clearing it a second FrmMain would append every
            // host again.
            deviceList.Clear();
            string dnsName;
            // Reading stops at the first missing number: with DnsHostname0, DnsHostname1 and
            // DnsHostname3 set, only two hosts are loaded.
            for (int i = 0; (dnsName = ConfigurationManager.AppSettings["DnsHostname" + i]) != null; i++)
            {
                deviceList.Add(dnsName);
            }
            _cbDevices.Items.AddRange(deviceList.ToArray());
            _deviceControl.ProtocolRead += ShowProtocol;

            // Die Auswahl zeigt über CbDevices_SelectedIndexChanged das Protokoll des ersten Automaten
            if (deviceList.Count > 0)
                _cbDevices.SelectedIndex = 0;
        }

        #endregion

        #region events

        private void CbDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Eine offene Verbindung gehört zum bisherigen Automaten
            _deviceControl.Disconnect();
            // The combo items were added in deviceList order, so the selected index is also the
            // deviceList index that BtnConnect_Click uses.
            activeDeviceNumber = _cbDevices.SelectedIndex;
            // Der Zwischenspeicher hält das Protokoll des bisherigen Automaten
            GlobalProtocolSerializer.DeleteEntries();
            ShowProtocol(GlobalProtocolSerializer.GlobalProtocolEntries);
        }

        private void ShowProtocol(IEnumerable<ProtocolEntry> entries)
        {
            _protocolList.ClearList();
            _protocolList.AddProtocolEntries(entries);
        }

        #endregion

        #region Windows Designer generated code

        private void InitializeComponent()
        {
            _pnlDevices = new Panel();
            _lblDevices = new Label();
            _cbDevices = new ComboBox();
            _deviceControl = new SingleDeviceInformationControl();
            _protocolList = new ProtocolList();
            _pnlDevices.SuspendLayout();
            SuspendLayout();
            // 
            // _pnlDevices
            // 
            _pnlDevices.Controls.Add(_lblDevices);
            _pnlDevices.Controls.Add(_cbDevices);
            _pnlDevices.Dock = DockStyle.Top;
            _pnlDevices.Name = "_pnlDevices";
            _pnlDevices.Size = new System.Drawing.Size(984, 40);
            // 
            // _lblDevices
            // 
            _lblDevices.AutoSize = true;
            _lblDevices.Location = new System.Drawing.Point(10, 13);
            _lblDevices.Name = "_lblDevices";
            _lblDevices.Text = "Schlüsselautomat:";
            // 
            // _cbDevices
            // 
            _cbDevices.DropDownStyle = ComboBoxStyle.DropDownList;
            _cbDevices.Location = new System.Drawing.Point(130, 10);
            _cbDevices.Name = "_cbDevices";
            _cbDevices.Size = new System.Drawing.Size(240, 21);
            _cbDevices.TabIndex = 0;
            _cbDevices.SelectedIndexChanged += CbDevices_SelectedIndexChanged;
            // 
            // _deviceControl
            // 
            _deviceControl.Dock = DockStyle.Left;
            _deviceControl.Name = "_deviceControl";
            _deviceControl.TabIndex = 1;
            // 
            // _protocolList
            // 
            _protocolList.Name = "_protocolList";
            _protocolList.TabIndex = 2;
            // 
            // FrmMain
            // 
            ClientSize = new System.Drawing.Size(984, 661);
            Controls.Add(_protocolList);
            Controls.Add(_deviceControl);
            Controls.Add(_pnlDevices);
            Name = "FrmMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Schlüsselautomat";
            _pnlDevices.ResumeLayout(false);
            _pnlDevices.PerformLayout();
            ResumeLayout(false);
        }

        private Panel _pnlDevices;
        private Label _lblDevices;
        private ComboBox _cbDevices;
        private SingleDeviceInformationControl _deviceControl;
        private ProtocolList _protocolList;

        #endregion
    }
}

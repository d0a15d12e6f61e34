/*
 * Shows a device's protocol (event log) as a three-column list of time, device name and event, and
 * lets the user export or delete it. Callers fill the list through AddProtocolEntries or
 * AddProtocolEntry, and AddProtocolEntry marshals each addition onto the UI thread. Each row keeps
 * its ProtocolEntry in Tag so the exports can read the entries back. Deleting runs a dialog whose
 * choice first trims the global protocol store and rebuilds the list, then asks the depot
 * singleton to delete its protocol. Exports ask for a file path, hand the rows to CApp and open
 * the written file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Talrorio.Depot.App;
using Talrorio.Depot.BO;
using Talrorio.Depot.App.Serialization;
using Talrorio.Depot.Properties;

namespace Talrorio.Depot.UI
{
    public class ProtocolList : UserControl
    {
        #region Fields

        /// <summary>
        /// This event is not raised anywhere.
        /// </summary>
        public event EventHandler<EventArgs> ProtocolDeleted;

        /// <summary>
        /// Mirrors the rows added to _lwProtocol; AddProtocolEntry and ClearList keep both in step.
        /// </summary>
        private readonly List<ListViewItem> _protocolEntries;

        private IContainer components;

        #endregion

        #region .ctor

        public ProtocolList()
        {
            InitializeComponent();

            // Switches the current thread, not just this control, to German culture; row
            // timestamps from EventDate.ToString() and the date in delete messages are formatted
            // with it when they run on that thread.
            var ci = new CultureInfo("de-DE");

            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            Dock = DockStyle.Fill;
            _protocolEntries = new List<ListViewItem>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A null sequence is ignored. Entries are added newest first. The device name is read once
        /// per call from the app setting "DnsHostname" followed by the active device number (e.g.
        /// DnsHostname2 for device 2), or is empty if that setting is missing.
        /// </summary>
        public void AddProtocolEntries(IEnumerable<ProtocolEntry> entries)
        {
            if (entries != null)
            {
                var deviceName = ConfigurationManager.AppSettings["DnsHostname" + FrmMain.activeDeviceNumber] ?? "";
                foreach (var entry in entries.OrderByDescending(e => e.EventDate))
                {
                    AddProtocolEntry(entry, deviceName);
                }
            }
        }

        public void AddProtocolEntry(ProtocolEntry entry, string deviceName)
        {
            // Invoke blocks until the UI thread has run this same method with the same arguments,
            // so list items are only touched on the UI thread.
            if (InvokeRequired)
                Invoke(new Action<ProtocolEntry, string>(AddProtocolEntry), new object[] { entry, deviceName });
            else
            {
                // Column order is time, device name, event, matching the three headers; Tag holds
                // the entry itself so GetListEntries can hand the original objects to the
                // exporters.
                var pe = new ListViewItem();
                pe.SubItems[0].Text = entry.EventDate.ToString();
                pe.SubItems.Add(deviceName);
                pe.SubItems.Add(entry.Event);
                pe.Tag = entry;
                _protocolEntries.Add(pe);
                _lwProtocol.Items.Add(pe);
            }
        }

        /// <summary>
        /// Empties both the view and the mirror list; this is not marshalled, so call it from the
        /// UI thread.
        /// </summary>
        public void ClearList()
        {
            _lwProtocol.Items.Clear();
            _protocolEntries.Clear();
        }

        #endregion
        
        #region events

        #region Protokolanzeige

        /// <summary>
        /// Shows the wait cursor and asks for a target path, suggesting a name with today's date in
        /// dd.MM.yyyy form. It then exports the displayed rows through the report manager and opens
        /// the result with its associated program if the file exists. Any exception, including one
        /// from the export, becomes an error message box, and the finally block restores the
        /// default cursor.
        /// </summary>
        private void DoProtokollExportPdf()
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                var saveFileDialog = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    DefaultExt = ".pdf",
                    FileName = @"Schlüsselautomat Protokoll - " + DateTime.Now.ToString("dd.MM.yyyy") + ".pdf",
                    Filter = @"*.pdf|*.pdf|*.*|*.*",
                    FilterIndex = 0,
                    Title = @"Protokoll speichern unter..."
                };
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    var app = new CApp();
                    app.ReportManager.ProtokollExport(EExportTyp.PDF, saveFileDialog.FileName, GetListEntries(), false);
                    if (File.Exists(saveFileDialog.FileName))
                        Process.Start(saveFileDialog.FileName);
                }
                saveFileDialog.Dispose();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, @"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same flow as the PDF export, but writes CSV through CApp.ExportProtokoll instead of the
        /// report manager.
        /// </summary>
        private void DoProtokollExportCsv()
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                var saveFileDialog = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    DefaultExt = ".csv",
                    FileName = @"Schlüsselautomat Protokoll - " + DateTime.Now.ToString("dd.MM.yyyy") + ".csv",
                    Filter = @"*.csv|*.csv|*.*|*.*",
                    FilterIndex = 0,
                    Title = @"Protokoll speichern unter..."
                };
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    var app = new CApp();
                    app.ExportProtokoll(saveFileDialog.FileName, EExportTyp.CSV, GetListEntries());
                    if (File.Exists(saveFileDialog.FileName))
                        Process.Start(saveFileDialog.FileName);
                }
                saveFileDialog.Dispose();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, @"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same flow as the PDF export with the XLS export type; the suggested file name ends in
        /// .xlsx.
        /// </summary>
        private void DoProtokollExportExcel()
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                var saveFileDialog = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    DefaultExt = ".xls",
                    FileName = @"Schlüsselautomat Protokoll - " + DateTime.Now.ToString("dd.MM.yyyy") + ".xlsx",
                    Filter = @"*.xlsx|*.xlsx|*.*|*.*",
                    FilterIndex = 0,
                    Title = @"Protokoll speichern unter..."
                };
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    var app = new CApp();
                    app.ReportManager.ProtokollExport(EExportTyp.XLS, saveFileDialog.FileName, GetListEntries(), false);
                    if (File.Exists(saveFileDialog.FileName))
                        Process.Start(saveFileDialog.FileName);
                }
                saveFileDialog.Dispose();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, @"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds the export input in the list's current display order (newest first after
        /// AddProtocolEntries). Each row's Tag entry is paired with the device name from app
        /// settings, read afresh for each row.
        /// </summary>
        private List<KeyValuePair<ProtocolEntry, string>> GetListEntries()
        {
            var entries = new List<KeyValuePair<ProtocolEntry, string>>();
            foreach (var item in _lwProtocol.Items)
            {
                var lvi = item as ListViewItem;
                var deviceName = ConfigurationManager.AppSettings["DnsHostName" + FrmMain.activeDeviceNumber] ?? "";
                entries.Add(new KeyValuePair<ProtocolEntry, string>(lvi.Tag as ProtocolEntry, deviceName));
            }
            return entries;
        }

        #endregion
        
        #region Delete Protocol

        private void BtnDeleteProtocol_Click(object sender, EventArgs e)
        {
            DeleteProtocol();
        }

        /// <summary>
        /// Handlers run in subscription order, so when the dialog raises DeleteOptionChosen the
        /// local store is updated first and chosenAction is recorded second. If the dialog never
        /// raises the event, chosenAction stays null. With a choice, DeleteAllProtocols receives
        /// true for EntirePeriod or when deleteAll is set, and false for a dated deletion.
        /// </summary>
        public void DeleteProtocol( bool deleteAll = false )
        {
            var deleteForm = new DeleteProtocolForm();
            deleteForm.DeleteOptionChosen += RangeSelection_DeleteOptionChosen;
            DeleteAction? chosenAction = null;
            deleteForm.DeleteOptionChosen += (deleteAction, chosenDate) => chosenAction = deleteAction;
            deleteForm.ShowDialog();
            deleteForm.Dispose();

            // Only when the user picked an option: the cabinet's protocol is deleted too for the
            // whole period, or when the caller asks for it.
            if (chosenAction == null)
                return;
            var depot = DepotETHBasic.Instance;
            depot.DeleteAllProtocols(deleteAll || chosenAction == DeleteAction.EntirePeriod);
        }

        /// <summary>
        /// EntirePeriod empties the global protocol and logs one note entry. Otherwise entries with
        /// EventDate at or before chosenDate are removed, the bound being inclusive: with
        /// chosenDate at 00:00 of a day, an entry at 00:00 that day goes and one at 10:00 stays.
        /// The list is then rebuilt from the store's current entries.
        /// </summary>
        private void RangeSelection_DeleteOptionChosen(DeleteAction deleteAction, DateTime chosenDate)
        {
            if (deleteAction == DeleteAction.EntirePeriod)
            {
                GlobalProtocolSerializer.ClearGlobalProtocol();
                GlobalProtocolSerializer.AddProtocolEntry( "Das Gesamte Protokoll für das Gerät wurde gelöscht.");
            }
            else
            {
                // ToList copies the matches first, so the store is not modified while its entries
                // are still being enumerated.
                var toDelete = GlobalProtocolSerializer.GlobalProtocolEntries.Where(e => e.EventDate <= chosenDate).ToList();
                GlobalProtocolSerializer.RemoveGlobalProtocolEntries(toDelete);
                GlobalProtocolSerializer.AddProtocolEntry( "Alle Protokolleinträge bis zum " + chosenDate.ToShortDateString() + " wurden von dem Gerät gelöscht." );
            }
            

            ClearList();
            AddProtocolEntries(GlobalProtocolSerializer.GlobalProtocolEntries);

        }

        #endregion

        #region export

        private void BtnExportPdf_Click(object sender, EventArgs e)
        {
            DoProtokollExportPdf();
        }

        private void BtnExportExcel_Click(object sender, EventArgs e)
        {
            DoProtokollExportExcel();
        }

        private void BtnExportCsv_Click(object sender, EventArgs e)
        {
            DoProtokollExportCsv();
        }

        #endregion

        #endregion

        #region dispose

        /// <summary>
        /// Disposes the designer components only on explicit disposal; the base class disposes the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

		#region Windows Designer generated code

		/// <summary>
		/// Lays out a top panel holding the title label and four buttons. Below it, an anchored
		/// panel holds the details-view list with grid lines and full-row selection. The PDF and
		/// Excel buttons are created disabled and hidden, so only CSV export and delete are
		/// reachable through buttons.
		/// </summary>
		private void InitializeComponent()
        {
            _lwProtocol = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            _btnExportCsv = new Button();
            _btnExportExcel = new Button();
            _btnExportPdf = new Button();
            _btnClearProtocol = new Button();
            _lblProtocol = new Label();
            _pnlProtocolList = new Panel();
            panel1 = new Panel();
            _pnlProtocolList.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // _lwProtocol
            // 
            _lwProtocol.Columns.AddRange(new ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3});
            _lwProtocol.Dock = DockStyle.Fill;
            _lwProtocol.FullRowSelect = true;
            _lwProtocol.GridLines = true;
            _lwProtocol.Location = new System.Drawing.Point(0, 0);
            _lwProtocol.Margin = new Padding(0);
            _lwProtocol.Name = "_lwProtocol";
            _lwProtocol.Size = new System.Drawing.Size(581, 537);
            _lwProtocol.TabIndex = 0;
            _lwProtocol.UseCompatibleStateImageBehavior = false;
            _lwProtocol.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Zeitpunkt";
            columnHeader1.Width = 145;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Schlüsselautomat";
            columnHeader2.Width = 106;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Ereignis";
            columnHeader3.Width = 400;
            // 
            // _btnExportCsv
            // 
            _btnExportCsv.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnExportCsv.Image = Resources.csv;
            _btnExportCsv.Location = new System.Drawing.Point(512, 4);
            _btnExportCsv.Margin = new Padding(4, 4, 4, 4);
            _btnExportCsv.Name = "_btnExportCsv";
            _btnExportCsv.Size = new System.Drawing.Size(32, 28);
            _btnExportCsv.TabIndex = 1;
            _btnExportCsv.UseVisualStyleBackColor = true;
            _btnExportCsv.Click += BtnExportCsv_Click;
            // 
            // _btnExportExcel
            // 
            _btnExportExcel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnExportExcel.Enabled = false;
            _btnExportExcel.Image = Resources.excel;
            _btnExportExcel.Location = new System.Drawing.Point(472, 4);
            _btnExportExcel.Margin = new Padding(4, 4, 4, 4);
            _btnExportExcel.Name = "_btnExportExcel";
            _btnExportExcel.Size = new System.Drawing.Size(32, 28);
            _btnExportExcel.TabIndex = 2;
            _btnExportExcel.UseVisualStyleBackColor = true;
            _btnExportExcel.Visible = false;
            _btnExportExcel.Click += BtnExportExcel_Click;
            // 
            // _btnExportPdf
            // 
            _btnExportPdf.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnExportPdf.Enabled = false;
            _btnExportPdf.Image = Resources.pdf;
            _btnExportPdf.Location = new System.Drawing.Point(432, 4);
            _btnExportPdf.Margin = new Padding(4, 4, 4, 4);
            _btnExportPdf.Name = "_btnExportPdf";
            _btnExportPdf.Size = new System.Drawing.Size(32, 28);
            _btnExportPdf.TabIndex = 3;
            _btnExportPdf.UseVisualStyleBackColor = true;
            _btnExportPdf.Visible = false;
            _btnExportPdf.Click += BtnExportPdf_Click;
            // 
            // _btnClearProtocol
            // 
            _btnClearProtocol.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _btnClearProtocol.Image = Resources.delete_16;
            _btnClearProtocol.Location = new System.Drawing.Point(552, 4);
            _btnClearProtocol.Margin = new Padding(4, 4, 4, 4);
            _btnClearProtocol.Name = "_btnClearProtocol";
            _btnClearProtocol.Size = new System.Drawing.Size(32, 28);
            _btnClearProtocol.TabIndex = 4;
            _btnClearProtocol.UseVisualStyleBackColor = true;
            _btnClearProtocol.Click += BtnDeleteProtocol_Click;
            // 
            // _lblProtocol
            // 
            _lblProtocol.AutoSize = true;
            _lblProtocol.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            _lblProtocol.ForeColor = System.Drawing.Color.Gray;
            _lblProtocol.Location = new System.Drawing.Point(4, 7);
            _lblProtocol.Margin = new Padding(4, 0, 4, 0);
            _lblProtocol.Name = "_lblProtocol";
            _lblProtocol.Size = new System.Drawing.Size(57, 13);
            _lblProtocol.TabIndex = 5;
            _lblProtocol.Text = "Protokoll";
            // 
            // _pnlProtocolList
            // 
            _pnlProtocolList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _pnlProtocolList.Controls.Add(_lwProtocol);
            _pnlProtocolList.Location = new System.Drawing.Point(3, 39);
            _pnlProtocolList.Margin = new Padding(3, 2, 3, 2);
            _pnlProtocolList.Name = "_pnlProtocolList";
            _pnlProtocolList.Size = new System.Drawing.Size(581, 537);
            _pnlProtocolList.TabIndex = 6;
            // 
            // panel1
            // 
            panel1.Controls.Add(_lblProtocol);
            panel1.Controls.Add(_btnExportCsv);
            panel1.Controls.Add(_btnClearProtocol);
            panel1.Controls.Add(_btnExportExcel);
            panel1.Controls.Add(_btnExportPdf);
            panel1.Dock = DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new Padding(3, 2, 3, 2);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(589, 37);
            panel1.TabIndex = 1;
            // 
            // ProtocolList
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(panel1);
            Controls.Add(_pnlProtocolList);
            Margin = new Padding(4, 4, 4, 4);
            Name = "ProtocolList";
            Size = new System.Drawing.Size(589, 578);
            _pnlProtocolList.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);

        }

		private System.Windows.Forms.ListView _lwProtocol;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Button _btnExportCsv;
		private System.Windows.Forms.Button _btnExportExcel;
		private System.Windows.Forms.Button _btnExportPdf;
		private System.Windows.Forms.Button _btnClearProtocol;
		private System.Windows.Forms.Label _lblProtocol;
		private System.Windows.Forms.Panel _pnlProtocolList;
		private System.Windows.Forms.Panel panel1;

		#endregion
	}
}

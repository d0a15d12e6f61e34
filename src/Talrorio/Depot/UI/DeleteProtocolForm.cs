/*
 * Modal dialog for deleting protocol entries: OK raises DeleteOptionChosen with either the whole
 * period or an inclusive cutoff day, and the DialogResult values of the OK and Cancel buttons
 * close it.
 */
using System;
using System.Windows.Forms;

namespace Talrorio.Depot.UI
{
    /// <summary>
    /// Dialog zur Auswahl, welche Protokolleinträge gelöscht werden sollen
    /// </summary>
    public class DeleteProtocolForm : Form
    {
        #region Fields

        /// <summary>
        /// Wird mit der gewählten Art des Löschens ausgelöst, wenn der Benutzer OK wählt
        /// </summary>
        public event DeleteProtocolFormDeleteOptionChosen DeleteOptionChosen;

        #endregion

        #region .ctor

        public DeleteProtocolForm()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Only _rbEntirePeriod is read: the two radio buttons share one container, so when it
            // is unchecked the until-date option is the selected one.
            var deleteAction = _rbEntirePeriod.Checked ? DeleteAction.EntirePeriod : DeleteAction.UntilDate;
            // "bis zum" schließt den gewählten Tag ein
            var chosenDate = _dtpUntil.Value.Date.AddDays(1).AddTicks(-1);
            DeleteOptionChosen?.Invoke(deleteAction, chosenDate);
        }

        #endregion

        #region Windows Designer generated code

        private void InitializeComponent()
        {
            _rbEntirePeriod = new RadioButton();
            _rbUntilDate = new RadioButton();
            _dtpUntil = new DateTimePicker();
            _btnOk = new Button();
            _btnCancel = new Button();
            SuspendLayout();
            // 
            // _rbEntirePeriod
            // 
            _rbEntirePeriod.AutoSize = true;
            _rbEntirePeriod.Checked = true;
            _rbEntirePeriod.Location = new System.Drawing.Point(12, 12);
            _rbEntirePeriod.Name = "_rbEntirePeriod";
            _rbEntirePeriod.TabIndex = 0;
            _rbEntirePeriod.TabStop = true;
            _rbEntirePeriod.Text = "Gesamter Zeitraum";
            // 
            // _rbUntilDate
            // 
            _rbUntilDate.AutoSize = true;
            _rbUntilDate.Location = new System.Drawing.Point(12, 40);
            _rbUntilDate.Name = "_rbUntilDate";
            _rbUntilDate.TabIndex = 1;
            _rbUntilDate.Text = "Bis zum";
            // 
            // _dtpUntil
            // 
            _dtpUntil.Format = DateTimePickerFormat.Short;
            _dtpUntil.Location = new System.Drawing.Point(100, 38);
            _dtpUntil.Name = "_dtpUntil";
            _dtpUntil.Size = new System.Drawing.Size(120, 20);
            _dtpUntil.TabIndex = 2;
            // 
            // _btnOk
            // 
            _btnOk.DialogResult = DialogResult.OK;
            _btnOk.Location = new System.Drawing.Point(64, 76);
            _btnOk.Name = "_btnOk";
            _btnOk.Size = new System.Drawing.Size(75, 23);
            _btnOk.TabIndex = 3;
            _btnOk.Text = "OK";
            _btnOk.Click += BtnOk_Click;
            // 
            // _btnCancel
            // 
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnCancel.Location = new System.Drawing.Point(145, 76);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new System.Drawing.Size(75, 23);
            _btnCancel.TabIndex = 4;
            _btnCancel.Text = "Abbrechen";
            // 
            // DeleteProtocolForm
            // 
            AcceptButton = _btnOk;
            CancelButton = _btnCancel;
            ClientSize = new System.Drawing.Size(234, 111);
            Controls.Add(_rbEntirePeriod);
            Controls.Add(_rbUntilDate);
            Controls.Add(_dtpUntil);
            Controls.Add(_btnOk);
            Controls.Add(_btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DeleteProtocolForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Protokoll löschen";
            ResumeLayout(false);
            PerformLayout();
        }

        private RadioButton _rbEntirePeriod;
        private RadioButton _rbUntilDate;
        private DateTimePicker _dtpUntil;
        private Button _btnOk;
        private Button _btnCancel;

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Talrorio.Depot.App;
using Talrorio.Depot.App.Commands;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Serialization;
using Talrorio.Depot.BO;
using Talrorio.Depot.UI;

namespace Talrorio.Depot.Tests
{
    /// <summary>
    /// One test for each job of the program.
    /// </summary>
    public class JobTests : TestBase
    {
        /// <summary>
        /// One shown protocol row as ProtocolList hands it to the export.
        /// </summary>
        private static readonly List<KeyValuePair<ProtocolEntry, string>> entries = new List<KeyValuePair<ProtocolEntry, string>>
        {
            new KeyValuePair<ProtocolEntry, string>(new ProtocolEntry(new DateTime(2026, 12, 14, 10, 5, 0), "Code gesetzt"), "localhost")
        };

        [Test]
        public void Start_ListsCabinetsAndSwitchingShowsTheOtherProtocolAndCloses()
        {
            StartCabinet();
            using (var form = ShowMainWindow())
            {
                // ResetState fills deviceList with these two names, and the shown window is
                // expected to leave them as they are.
                CollectionAssert.AreEqual(new[] { "localhost", "127.0.0.1" }, FrmMain.deviceList);
                // This entry is logged while device 0 is active, so it belongs to that cabinet's
                // local protocol.
                GlobalProtocolSerializer.AddProtocolEntry("Automat 0");
                Click(form, "_btnConnect");
                Assert.IsFalse(Find<Button>(form, "_btnConnect").Enabled);

                // Selecting the second device is expected to drop the connection: the connect
                // button comes back and device 0's entries disappear from the list.
                Find<ComboBox>(form, "_cbDevices").SelectedIndex = 1;

                Assert.AreEqual(1, FrmMain.activeDeviceNumber);
                Assert.IsTrue(Find<Button>(form, "_btnConnect").Enabled);
                CollectionAssert.IsEmpty(ShownEvents(form));
                GlobalProtocolSerializer.AddProtocolEntry("Automat 1");
                Find<ComboBox>(form, "_cbDevices").SelectedIndex = 0;
                // Back on device 0, only its own entry is shown and not the one logged for device
                // 1, so the local protocol is kept per cabinet.
                CollectionAssert.AreEqual(new[] { "Automat 0" }, ShownEvents(form));
            }
        }

        [Test]
        public void Connect_AndDisconnect_FailedConnectIsReported()
        {
            StartCabinet();
            using (var form = ShowMainWindow())
            {
                Exception reported = null;
                // The test captures the exception handed to HandleException, so that a failed
                // connect can be checked by its message.
                Find<SingleDeviceInformationControl>(form, "_deviceControl").HandleException = ex => reported = ex;
                Click(form, "_btnConnect");
                Assert.IsTrue(Find<Button>(form, "_btnReadCodes").Enabled);
                Click(form, "_btnDisconnect");
                Assert.IsFalse(Find<Button>(form, "_btnReadCodes").Enabled);
                // A working connect and disconnect must not report anything.
                Assert.IsNull(reported);

                Cabinet.Stop();
                Click(form, "_btnConnect");

                StringAssert.Contains("localhost", reported.Message);
                Assert.IsFalse(Find<Button>(form, "_btnReadCodes").Enabled);
            }
        }

        [Test]
        public void QueryPincodes_ListsBoxAndCodeAndLogsTheRead()
        {
            Connect();
            // The codes are set over the connection that Connect opened on the singleton.
            DepotETHBasic.Instance.SetCode("1", "1234");
            DepotETHBasic.Instance.SetCode("2", "0815");

            List<PinCode> pins = DepotETHBasic.Instance.QueryPincodes().PinCodes;

            // The box number comes back two digits wide, and the expected order lists box 02
            // before box 01.
            CollectionAssert.AreEqual(new[] { "02:0815", "01:1234" }, pins.Select(p => p.BoxNr + ":" + p.PIN));
            // Reading the codes also appends an entry to the local protocol.
            Assert.AreEqual("Schlüsselautomat wurde ausgelesen", GlobalProtocolSerializer.GlobalProtocolEntries.Last().Event);

            // a cabinet that drops the connection ends the wait instead of hanging
            Cabinet.Stop();
            CollectionAssert.IsEmpty(DepotETHBasic.Instance.QueryPincodes().PinCodes);
        }

        [Test]
        public void SetCode_FromTheWindow_IsReadBack()
        {
            Connect();
            // The connection Connect opened is closed so that the window's connect button starts
            // from the disconnected state.
            DepotETHBasic.Instance.StopConWithDevice();
            using (var form = ShowMainWindow())
            {
                Click(form, "_btnConnect");
                Find<TextBox>(form, "_tbBoxNr").Text = "3";
                Find<TextBox>(form, "_tbCode").Text = "4711";
                Click(form, "_btnSetCode");
                Click(form, "_btnReadCodes");

                var row = Find<ListView>(form, "_lvCodes").Items.Cast<ListViewItem>().Single();
                Assert.AreEqual("03", row.SubItems[0].Text);
                Assert.AreEqual("4711", row.SubItems[1].Text);
                // The read itself is the newest protocol entry and is shown first.
                Assert.AreEqual("Schlüsselautomat wurde ausgelesen", ShownEvents(form).First());
            }
        }

        [Test]
        public void SetDateTime_FromTheWindow_SetsTheCabinetClock()
        {
            StartCabinet();
            using (var form = ShowMainWindow())
            {
                Click(form, "_btnConnect");
                Click(form, "_btnReadProtocol");
                Click(form, "_btnSetDateTime");
                // setDateTimeFlag makes the next built command carry the current date. The test
                // expects the flag to be cleared once the set-date job has run.
                Assert.IsFalse(SingleDeviceInformationControl.setDateTimeFlag);
                Click(form, "_btnReadProtocol");

                CollectionAssert.Contains(ShownEvents(form), "Datum und Uhrzeit gesetzt");
                Click(form, "_btnDisconnect");
                // Once disconnected, SetDateTime is expected to return false rather than throw.
                Assert.IsFalse(DepotETHBasic.Instance.SetDateTime());
            }
        }

        [Test]
        public void QueryProtocol_FromTheWindow_ShowsCabinetEventsNewestFirst()
        {
            Connect();
            DepotETHBasic.Instance.SetCode("1", "1234");
            // The pause gives the two cabinet entries different timestamps. Protocol times carry
            // whole seconds, so without it their newest-first order would not be fixed.
            Thread.Sleep(1100);
            DepotETHBasic.Instance.SetCode("2", "5678");
            DepotETHBasic.Instance.StopConWithDevice();
            using (var form = ShowMainWindow())
            {
                Click(form, "_btnConnect");
                Click(form, "_btnReadProtocol");

                // Only the cabinet's two entries are expected, newest first.
                CollectionAssert.AreEqual(new[] { "Code fuer Fach 02 gesetzt", "Code fuer Fach 01 gesetzt" }, ShownEvents(form));
            }
        }

        [Test]
        public void SetNewRandomSerialNumber_IsStoredInTheConfig()
        {
            Connect();
            try
            {
                string serialNumber = DepotETHBasic.Instance.SetNewRandomSerialNumber();

                // The number is expected to have four digits with no leading zero.
                StringAssert.IsMatch("^[1-9][0-9]{3}$", serialNumber);
                // The number is read back from the .config file, under the key for device 0.
                Assert.AreEqual(serialNumber, StoredAppSetting("serialKey0"));
                DepotETHBasic.Instance.StopConWithDevice();
                Assert.AreEqual(serialNumber, ((SetReadSerialNumberCommandResponse)Send(new SetReadSerialNumberCommand())).SerialNumber);
            }
            finally
            {
                // The .config file outlives the test, so the key is put back to 0000 even when an
                // assertion fails.
                DepotETHBasic.Instance.AddOrUpdateAppSettings("serialKey0", "0000");
            }
        }

        [Test]
        public void ResetToFactorySettings_ClearsCodesAndSerialKey()
        {
            Connect();
            DepotETHBasic.Instance.SetCode("1", "1234");
            // A non-default key is stored first, so the check below shows that the reset wrote
            // 0000 back.
            DepotETHBasic.Instance.AddOrUpdateAppSettings("serialKey0", "4711");

            Assert.IsTrue(DepotETHBasic.Instance.ResetToFactorySettings());

            Assert.AreEqual("0000", StoredAppSetting("serialKey0"));
            // The code set before the reset is gone from the cabinet.
            CollectionAssert.IsEmpty(DepotETHBasic.Instance.QueryPincodes().PinCodes);
        }

        [Test]
        public void DeleteProtocol_EntirePeriod_ClearsLocalAndCabinetProtocol_CancelKeepsBoth()
        {
            Connect();
            DepotETHBasic.Instance.SetCode("1", "1234");
            GlobalProtocolSerializer.AddProtocolEntry("lokal");
            using (var form = ShowMainWindow())
            {
                // The answer is set up before the call, because a timer polls for the dialog while
                // DeleteProtocol runs.
                AnswerDeleteDialog(dialog => Click(dialog, "_btnCancel"));
                Find<ProtocolList>(form, "_protocolList").DeleteProtocol(true);
                // Cancelling leaves the cabinet's own protocol untouched.
                CollectionAssert.Contains(DepotETHBasic.Instance.QueryProtocol().Select(e => e.Event), "Code fuer Fach 01 gesetzt");

                AnswerDeleteDialog(dialog => Click(dialog, "_btnOk"));
                Click(form, "_btnClearProtocol");

                string[] expected = { "Das Gesamte Protokoll für das Gerät wurde gelöscht." };
                // Afterwards both the window and the cabinet hold only the deletion notice.
                CollectionAssert.AreEqual(expected, ShownEvents(form));
                CollectionAssert.AreEqual(expected, DepotETHBasic.Instance.QueryProtocol().Select(e => e.Event));
            }
        }

        [Test]
        public void ExportProtokoll_Csv_WritesHeaderAndRows()
        {
            string file = Path.Combine(TestEnvironment.AppData, "protokoll.csv");

            // CSV export goes through CApp directly. The file gets a header line and one row per
            // entry, with the time formatted for de-DE as set by ResetState.
            new CApp().ExportProtokoll(file, EExportTyp.CSV, entries);

            CollectionAssert.AreEqual(new[] { "Zeitpunkt;Schlüsselautomat;Ereignis", "14.12.2026 10:05:00;localhost;Code gesetzt" }, File.ReadAllLines(file));
        }

        [Test]
        public void ProtokollExport_PdfWritesTheRows_DesignCreatesTheTemplate()
        {
            string file = Path.Combine(TestEnvironment.AppData, "protokoll.pdf");
            var reportManager = new CApp().ReportManager;

            reportManager.ProtokollExport(EExportTyp.PDF, file, entries);
            CollectionAssert.AreEqual(new[] { "14.12.2026 10:05:00;;Code gesetzt;localhost" }, File.ReadAllLines(file));

            string template = Path.Combine(Application.StartupPath, "Reports", "ProtokollExcel.lst");
            // The test is skipped, not failed, when the Excel template already exists. The design
            // step only creates a missing file, and the finally block deletes the template.
            Assume.That(File.Exists(template), Is.False);
            try
            {
                reportManager.ProtokollExport(EExportTyp.XLS, file, entries, true);
                Assert.IsTrue(File.Exists(template));
            }
            finally
            {
                File.Delete(template);
                // The Reports folder is removed only when the test left it empty.
                if (!Directory.EnumerateFileSystemEntries(Path.GetDirectoryName(template)).Any())
                    Directory.Delete(Path.GetDirectoryName(template));
            }
        }

        [Test]
        public void CommandsNotSentByTheProgram_AreAnsweredAndParsed()
        {
            StartCabinet();

            var state = (SetReadStateCommandResponse)Send(new SetReadStateCommand { CodeDigitAmount = "6", DoorTime = "5" });
            Assert.AreEqual(6, state.CodeDigitAmount);
            Assert.AreEqual(5, state.DoorTime);
            Assert.AreEqual("1.0", state.HardwareVersion);
            Assert.AreEqual("2.1", state.SoftwareVersion);
            // A state command without parameters only reads back, so it shows the door time set
            // above was kept.
            Assert.AreEqual(5, ((SetReadStateCommandResponse)Send(new SetReadStateCommand())).DoorTime);

            Send(new SetCodeCommand { BoxNr = "4", CodeToSet = "1234" });
            // BoxNr carries the code set just before. The reply is expected to confirm the
            // deletion and return that code.
            var deleted = (DeleteCodeCommandResponse)Send(new DeleteCodeCommand { BoxNr = "1234" });
            Assert.IsTrue(deleted.CodeDeleted);
            Assert.AreEqual("1234", deleted.DeletedCode);

            var keys = (QueryKeyStateCommandResponse)Send(new QueryKeyStateCommand());
            Assert.AreEqual(10, keys.KeyStates.Count(k => k.Value));

            Assert.IsTrue(((QueryDateTimeCommandResponse)Send(new QueryDateTimeCommand())).Success);
            Assert.IsTrue(((DeleteAllCodesCommandResponse)Send(new DeleteAllCodesCommand())).AllCodesDeleted);
        }

        [Test]
        public void Settings_FilterPeriodPersists()
        {
            // The settings provider reads the entry program's .config: both runs start with the program's own.
            string dir = Path.Combine(TestEnvironment.AppData, "SettingsRun");
            Directory.CreateDirectory(dir);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The program's executable sits next to SettingsRun.exe so the child process can load
            // App.Settings from the same folder.
            File.Copy(Path.Combine(bin, "SchluesselAutomat.exe"), Path.Combine(dir, "SchluesselAutomat.exe"));
            File.Copy(typeof(SettingsRun).Assembly.Location, Path.Combine(dir, "SettingsRun.exe"));
            File.Copy(Path.Combine(bin, "SchluesselAutomat.exe.config"), Path.Combine(dir, "SettingsRun.exe.config"));

            // The first run sets and saves the period; its output is not checked.
            SettingsRun.Start(dir, "2026-01-02 2026-03-04");

            // A second process with no arguments prints what it loads. So the period must have
            // been saved under dir, where XDG_CONFIG_HOME and XDG_DATA_HOME point.
            Assert.AreEqual("2026-01-02 2026-03-04", SettingsRun.Start(dir, ""));
        }
    }
}

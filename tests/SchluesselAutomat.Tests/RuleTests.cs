/*
 * Checks, without a cabinet, the rules the jobs rest on. These are the bytes of built command
 * frames, how response classes parse reply strings made by Reply, and how GlobalProtocolSerializer
 * stores, merges and deletes the local protocol. Reply strings put '?' in place of each line's
 * checksum byte and use the line end of either link, chosen by the xport flag. AppSetting switches
 * a config value such as UseXPORT or CodeDigitSize for one block and restores it on dispose. Only
 * the protocol-deletion test shows the main window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;
using Talrorio.Depot.App.Commands;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Serialization;
using Talrorio.Depot.BO;
using Talrorio.Depot.UI;

namespace Talrorio.Depot.Tests
{
    /// <summary>
    /// The rules the jobs rest on: frames, reply parsing, the protocol file and its deletion.
    /// </summary>
    public class RuleTests : TestBase
    {
        /// <summary>
        /// Cuts STX, '$' and the command byte from the front and eight bytes from the end: the four
        /// key bytes, the checksum, the two-byte line end and ETX. For a SetDateTime frame this
        /// leaves only its date text.
        /// </summary>
        private static string Payload(byte[] frame)
        {
            return Encoding.ASCII.GetString(frame, 3, frame.Length - 11);
        }

        [Test]
        public void Frame_DigitCommandOnXPort_RawCommandOnSerialLink()
        {
            byte[] setCode = new SetCodeCommand { BoxNr = "1", CodeToSet = "1234" }.BuiltCommand();
            // On the XPort link the command is the digit '2', the box is padded to two digits and
            // the code to six. Then come the four key bytes, the checksum and LF CR before ETX.
            CollectionAssert.AreEqual(Encoding.ASCII.GetBytes("\x02$201:0012340000").Concat(new byte[] { 0xA9, 0x0A, 0x0D, 0x03 }), setCode);

            using (AppSetting("UseXPORT", "false"))
            {
                byte[] revert = new RevertToFactorySettingsCommand().BuiltCommand();
                // With UseXPORT false, this frame carries no parameters, so it is eleven bytes
                // long, and its line end is CR LF instead of LF CR.
                CollectionAssert.AreEqual(new byte[] { 0x02, 0x24, 0x3D, 0x30, 0x30, 0x30, 0x30, 0x99, 0x0D, 0x0A, 0x03 }, revert);
            }
        }

        [Test]
        public void Frame_DateParametersAreTwoDigitsEach_FlagSendsTheCurrentDate()
        {
            // Every date part, the year included, is written with two digits, so 2024-03-05
            // becomes 05.03.24.
            Assert.AreEqual("05.03.24,14:07:09", Payload(new SetDateTimeCommand { DateToSet = new DateTime(2024, 3, 5, 14, 7, 9) }.BuiltCommand()));
            Assert.AreEqual("10.10.10,10:10:10", Payload(new SetDateTimeCommand { DateToSet = new DateTime(2010, 10, 10, 10, 10, 10) }.BuiltCommand()));

            // With the flag set, even a codes query carries the current date as its parameters.
            // The static flag is cleared in finally so that later tests build normal frames.
            SingleDeviceInformationControl.setDateTimeFlag = true;
            try
            {
                string payload = Payload(new QueryAllCodesCommand().BuiltCommand());
                var sent = DateTime.ParseExact(payload, "dd.MM.yy,HH:mm:ss", CultureInfo.InvariantCulture);
                // Three seconds of slack cover the time between building the frame and reading the
                // clock.
                Assert.That(sent, Is.EqualTo(DateTime.Now).Within(TimeSpan.FromSeconds(3)));
            }
            finally
            {
                SingleDeviceInformationControl.setDateTimeFlag = false;
            }
        }

        [Test]
        public void Reply_IsSanitizedOnBothLinks()
        {
            // On the XPort link the sanitized text drops the '?' checksums, the trailing NUL and
            // the frame bytes, and keeps one CR between the lines.
            var xport = new DeleteAllCodesCommandResponse(Reply('4', true, "a1", "a2\0"));
            Assert.AreEqual("a1\ra2", xport.SanitizedResponse);
            // A reply of arbitrary lines does not count as success.
            Assert.IsFalse(xport.AllCodesDeleted);

            using (AppSetting("UseXPORT", "false"))
            {
                // On the serial link, LF is kept as the separator instead.
                Assert.AreEqual("a1\na2", new DeleteAllCodesCommandResponse(Reply('4', false, "a1", "a2")).SanitizedResponse);
            }
        }

        [Test]
        public void CodesReply_SkipsEmptyShortAndDuplicateAndCutsToCodeDigitSize()
        {
            // Box 02's code is all X, box 04 repeats box 01's code and box 05's code is too short.
            // So only boxes 01 and 03 remain, and 03 is expected first.
            var codes = new QueryAllCodesCommandResponse(Reply('1', true, "01:001234", "02:XXXXXX", "03:000042", "04:001234", "05:12")).Codes;
            CollectionAssert.AreEqual(new[] { "03:000042", "01:001234" }, codes.Select(c => c.BoxNr + ":" + c.PIN));

            // With the default CodeDigitSize, 123456 is expected to come back as 003456, so only
            // its trailing digits survive, filled with zeros on the left. A size of 6 keeps the
            // code whole.
            Assert.AreEqual("003456", new QueryAllCodesCommandResponse(Reply('1', true, "01:123456")).Codes.Single().PIN);
            using (AppSetting("CodeDigitSize", "6"))
            {
                Assert.AreEqual("123456", new QueryAllCodesCommandResponse(Reply('1', true, "01:123456")).Codes.Single().PIN);
            }
        }

        [Test]
        public void Replies_ParseValuesAndFailureMarkers()
        {
            // Box and code are split at ':', and the code loses its leading zeros, so 004711 gives
            // 4711.
            var setCode = new SetCodeCommandResponse(Reply('2', true, "03:004711"));
            Assert.AreEqual("03", setCode.BoxNr);
            Assert.AreEqual("4711", setCode.Code);

            // A reply made of X characters marks a failure for deleting a code, reading the serial
            // number and setting the date.
            Assert.IsFalse(new DeleteCodeCommandResponse(Reply('3', true, "XX")).CodeDeleted);
            Assert.IsFalse(new SetReadSerialNumberCommandResponse(Reply(':', true, "XXXXXXX")).HasSerialNumber);
            Assert.AreEqual("1234567", new SetReadSerialNumberCommandResponse(Reply(':', true, "1234567")).SerialNumber);
            // A second line that is not a date makes the query fail even though the first line
            // parses.
            Assert.IsFalse(new QueryDateTimeCommandResponse(Reply('5', true, "14.12.26,10:00:00", "kaputt")).Success);
            Assert.IsFalse(new SetDateTimeCommandResponse(Reply('6', true, "XX")).DateSet);
            // For deleting the protocol, 0 means success and 1 means failure.
            Assert.IsTrue(new DeleteProtocolCommandResponse(Reply('8', true, "0")).ProtocolDeleted);
            Assert.IsFalse(new DeleteProtocolCommandResponse(Reply('8', true, "1")).ProtocolDeleted);
            // A state reply too short for its fields throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new SetReadStateCommandResponse(Reply('0', true, "43")));

            // Keys are numbered from 1: '1' gives true, '0' gives false, and any other character
            // leaves its key out.
            var keys = new QueryKeyStateCommandResponse(Reply('<', true, "1x0111111111")).KeyStates;
            Assert.AreEqual(9, keys.Count);
            Assert.IsTrue(keys[1]);
            Assert.IsFalse(keys.ContainsKey(2));
            Assert.IsFalse(keys[3]);
        }

        [Test]
        public void ProtocolReply_AddsPairsSkipsKnownEntriesBadDatesAndTheFrameEnd()
        {
            // The entry has the same time and text as the first pair of the reply.
            GlobalProtocolSerializer.AddProtocolEntry("bekannt", new DateTime(2026, 12, 1, 10, 0, 0));

            // The lines are read as time/event pairs. A pair matching a logged entry is skipped
            // and a pair with an unreadable time is dropped. The same time with a different event
            // is still added.
            new QueryProtocolCommandResponse(Reply('7', true,
                "01.12.2026 10:00:00", "bekannt", "01.12.2026 10:00:00", "A", "kaputt", "C", "01.12.2026 11:00:00", "B"));

            // Only three events remain, in the order they were added.
            CollectionAssert.AreEqual(new[] { "bekannt", "A", "B" }, GlobalProtocolSerializer.GlobalProtocolEntries.Select(e => e.Event));
        }

        [Test]
        public void ProtocolFile_IsPerCabinet_ReloadsAfterDeleteEntries_MergesByDate()
        {
            var time = new DateTime(2026, 12, 1, 10, 0, 0);
            GlobalProtocolSerializer.AddProtocolEntry("später", time.AddHours(1));
            // The entries are added out of time order.
            GlobalProtocolSerializer.AddProtocolEntry("früher", time);

            // DeleteEntries reloads the list from the file, which comes back newest first.
            GlobalProtocolSerializer.DeleteEntries();
            CollectionAssert.AreEqual(new[] { "später", "früher" }, GlobalProtocolSerializer.GlobalProtocolEntries.Select(e => e.Event));

            var merged = GlobalProtocolSerializer.MergeWithProtocolEntries(new List<ProtocolEntry> { new ProtocolEntry(time, "Gerät") });
            // Merging sorts by time, oldest first. 'Gerät' has the same time as 'früher' and is
            // placed before it.
            CollectionAssert.AreEqual(new[] { "Gerät", "früher", "später" }, merged.Select(e => e.Event));

            // Device 1 has a protocol file of its own, and that file is empty.
            FrmMain.activeDeviceNumber = 1;
            GlobalProtocolSerializer.DeleteEntries();
            CollectionAssert.IsEmpty(GlobalProtocolSerializer.GlobalProtocolEntries);
        }

        [Test]
        public void DeleteProtocol_CancelKeepsAll_UntilDateKeepsLaterEntries()
        {
            GlobalProtocolSerializer.AddProtocolEntry("alt", DateTime.Now.AddDays(-3));
            GlobalProtocolSerializer.AddProtocolEntry("neu", DateTime.Now.AddDays(-1));
            // The cut-off two days back lies between the entries that are three days and one day
            // old.
            DateTime until = DateTime.Today.AddDays(-2);
            using (var form = ShowMainWindow())
            {
                var protocolList = Find<ProtocolList>(form, "_protocolList");
                AnswerDeleteDialog(dialog => Click(dialog, "_btnCancel"));
                protocolList.DeleteProtocol();
                // Cancelling keeps both entries, shown newest first.
                CollectionAssert.AreEqual(new[] { "neu", "alt" }, ShownEvents(form));

                AnswerDeleteDialog(dialog =>
                {
                    // With the until-date option, entries before the date are deleted and a notice
                    // naming the date is logged, while the later entry stays.
                    Find<RadioButton>(dialog, "_rbUntilDate").Checked = true;
                    Find<DateTimePicker>(dialog, "_dtpUntil").Value = until;
                    Click(dialog, "_btnOk");
                });
                protocolList.DeleteProtocol();

                // The date text comes from ToShortDateString under de-DE, which ResetState sets
                // for each test.
                string logged = "Alle Protokolleinträge bis zum " + until.ToShortDateString() + " wurden von dem Gerät gelöscht.";
                CollectionAssert.AreEqual(new[] { logged, "neu" }, ShownEvents(form));
            }
        }
    }
}

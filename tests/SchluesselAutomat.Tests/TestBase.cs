using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DepotStandIn;
using NUnit.Framework;
using Talrorio.Depot.App;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses.Base;
using Talrorio.Depot.App.Serialization;
using Talrorio.Depot.UI;

namespace Talrorio.Depot.Tests
{
    /// <summary>
    /// APPDATA points at a temporary folder for the whole run (SerializationEngine keeps its files there).
    /// </summary>
    [SetUpFixture]
    public class TestEnvironment
    {
        public static readonly string AppData = Path.Combine(Path.GetTempPath(), "SchluesselAutomat.Tests." + Guid.NewGuid().ToString("N"));

        [OneTimeSetUp]
        public void SetAppData()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("APPDATA", AppData);
        }

        [OneTimeTearDown]
        public void RemoveAppData()
        {
            Directory.Delete(AppData, true);
        }
    }

    [Apartment(ApartmentState.STA)]
    public abstract class TestBase
    {
        protected CabinetServer Cabinet;

        [SetUp]
        public void ResetState()
        {
            // the program's UI thread runs with de-DE (ProtocolList, DepotETHBasic)
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            FrmMain.deviceList = new List<string> { "localhost", "127.0.0.1" };
            FrmMain.activeDeviceNumber = 0;
            GlobalProtocolSerializer.DeleteEntries();
            foreach (var file in Directory.GetFiles(TestEnvironment.AppData, "*", SearchOption.AllDirectories))
                File.Delete(file);
        }

        [TearDown]
        public void StopCabinet()
        {
            DepotETHBasic.Instance.StopConWithDevice();
            Cabinet?.Stop();
            Cabinet = null;
        }

        protected void StartCabinet()
        {
            Cabinet = new CabinetServer(new Cabinet());
            Cabinet.Start();
        }

        protected void Connect()
        {
            StartCabinet();
            Assert.IsTrue(DepotETHBasic.Instance.CreateConWithDevice("localhost"));
        }

        /// <summary>
        /// Sends one command to the cabinet stand-in on a connection of its own and parses the reply.
        /// </summary>
        protected static DepotCommandResponse Send(DepotCommand command)
        {
            using (var client = new TcpClient("127.0.0.1", CabinetServer.Port))
            {
                var stream = client.GetStream();
                byte[] frame = command.BuiltCommand();
                stream.Write(frame, 0, frame.Length);
                var reply = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) != -1 && b != DepotCommand.ETX)
                    reply.Append((char)b);
                return command.CreateResponse(reply.ToString());
            }
        }

        /// <summary>
        /// A reply frame as the program hands it to a response class: each line with its checksum
        /// byte (decoded by Encoding.ASCII as "?") and the line end.
        /// </summary>
        protected static string Reply(char command, bool xport, params string[] lines)
        {
            string lineEnd = xport ? "\n\r" : "\r\n";
            return "\x02$" + command + string.Concat(lines.Select(l => l + "?" + lineEnd)) + "\x03";
        }

        /// <summary>
        /// Sets an appSetting for this test run; disposing restores it. Mono keeps the loaded
        /// configuration in ConfigurationManager's configSystem and builds AppSettings from it on
        /// every read.
        /// </summary>
        protected static IDisposable AppSetting(string key, string value)
        {
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var config = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system);
            KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
            string old = setting.Value;
            setting.Value = value;
            return new Restore(() => setting.Value = old);
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _restore;
            public Restore(Action restore) { _restore = restore; }
            public void Dispose() { _restore(); }
        }

        /// <summary>
        /// The value stored in the program's .config file (what AddOrUpdateAppSettings writes).
        /// </summary>
        protected static string StoredAppSetting(string key)
        {
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        protected static void Click(Control parent, string name)
        {
            Find<Button>(parent, name).PerformClick();
            Application.DoEvents();
        }

        protected static FrmMain ShowMainWindow()
        {
            var form = new FrmMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// The events shown in the window's protocol list, top to bottom.
        /// </summary>
        protected static string[] ShownEvents(Control form)
        {
            return Find<ListView>(form, "_lwProtocol").Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray();
        }

        /// <summary>
        /// Answers the delete dialog as soon as it is shown.
        /// </summary>
        protected static void AnswerDeleteDialog(Action<DeleteProtocolForm> answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<DeleteProtocolForm>().FirstOrDefault();
                if (dialog != null && dialog.Visible)
                {
                    timer.Stop();
                    answer(dialog);
                }
            };
            timer.Start();
        }
    }

    /// <summary>
    /// A start of the program for the settings test: with a filter period as arguments it sets and
    /// saves it; it prints the filter period it reads.
    /// </summary>
    public static class SettingsRun
    {
        public static void Main(string[] args)
        {
            if (args.Length == 2)
            {
                App.Settings.FilterStart = DateTime.Parse(args[0], CultureInfo.InvariantCulture);
                App.Settings.FilterEnd = DateTime.Parse(args[1], CultureInfo.InvariantCulture);
                App.Settings.Save();
            }
            Console.Write(App.Settings.FilterStart.ToString("yyyy-MM-dd") + " " + App.Settings.FilterEnd.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// Runs SettingsRun.exe in dir as a process of its own, its user settings kept in dir, and
        /// returns what it printed.
        /// </summary>
        public static string Start(string dir, string arguments)
        {
            var info = new ProcessStartInfo(Path.Combine(dir, "SettingsRun.exe"), arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            info.EnvironmentVariables["XDG_DATA_HOME"] = dir;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = dir;
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}

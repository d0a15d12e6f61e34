/*
 * Talks to a cabinet over one TCP connection on port 10001, held by a single shared instance.
 * CreateConWithDevice has to succeed before the command methods run, and most of them return
 * false, an empty string or an empty result when no socket is connected. Each command first
 * discards pending bytes, then sends a frame built by a Commands class. It reads the reply either
 * into the shared 65536-byte buffer or through ReceiveAll, trims it with
 * ExtractContentFromResponse and parses it with the matching response class. Serial numbers are
 * mirrored in the executable's appSettings under one key per active device, written through
 * AddOrUpdateAppSettings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Configuration;
using Talrorio.Depot.BO;
using System.Linq;
using System.Collections.Specialized;
using Talrorio.Depot.UI;
using System.Globalization;
using System.Threading;


namespace Talrorio.Depot.App
{
    public sealed class DepotETHBasic
    {

        /// <summary>
        /// Shared by every command that reads with a single Receive. The whole array is decoded, so
        /// characters after the reply also end up in the string until ExtractContentFromResponse
        /// trims it. ReceiveAll does not use this array.
        /// </summary>
        private byte[] recieveArray = new byte[65536];


        /// <summary>
        /// The one connection to the cabinet. It is null until CreateConWithDevice runs and is
        /// replaced on every new connect.
        /// </summary>
        private Socket s;



        public static DepotETHBasic Instance { get; }


        /// <summary>
        /// Runs once, on first use of the type, creating the instance and setting de-DE as the
        /// culture and UI culture of only the thread that triggers it.
        /// </summary>
        static DepotETHBasic()
        {
            Instance = new DepotETHBasic();
            var cult = new CultureInfo("de-DE");
            Thread.CurrentThread.CurrentCulture = cult;
            Thread.CurrentThread.CurrentUICulture = cult;
        }

        public bool CreateConWithDevice(string dnsName)
        {
            // A socket left from an earlier or failed connect is closed before the new one replaces
            // it. Replies are awaited at most 10 seconds.
            s?.Close();
            s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.ReceiveTimeout = 10000;
            // Port 10001 is fixed. The DnsEndPoint only carries host and port, and Connect
            // resolves the name itself.
            DnsEndPoint dep = new DnsEndPoint(dnsName, 10001);
            try
            {
                s.Connect(dep.Host, dep.Port);
                Console.WriteLine("Es wurde eine Verbindung zum Automaten aufgebaut");
                return true;
            }
            catch (ArgumentNullException ae)
            {
                Console.WriteLine("ArgumentNullException : {0}", ae.ToString());
                return false;
            }
            catch (SocketException se)
            {
                Console.WriteLine("SocketException : {0}", se.ToString());
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine("Unexpected exception : {0}", e.ToString());
                return false;
            }
        }

        public bool ResetToFactorySettings()
        {
            if (s == null || !s.Connected)
            {
                return false;
            }
            try
            {
                ClearReceiveBuffer();
                Commands.RevertToFactorySettingsCommand revertToFactorySettingsCommand = new Commands.RevertToFactorySettingsCommand();
                byte[] command = revertToFactorySettingsCommand.BuiltCommand();
                string response = "";
                s.Send(command);
                s.Receive(recieveArray);
                // The full 65536-byte buffer is decoded rather than just the received count, so
                // the string has to be trimmed before parsing.
                response += Encoding.ASCII.GetString(recieveArray);
                response = ExtractContentFromResponse(response);
                Commands.Responses.RevertToFactorySettingsCommandResponse revertToFactorySettingsCommandResponse = new Commands.Responses.RevertToFactorySettingsCommandResponse(response);
                Console.WriteLine("revert: "+revertToFactorySettingsCommandResponse.ToString());
                //set serial Number
                NameValueCollection appSettings = ConfigurationManager.AppSettings;
                // One key per device; for example, active device 2 gives serialKey2. The old value
                // is only logged.
                string serialKey = "serialKey" + FrmMain.activeDeviceNumber.ToString();
                string result = appSettings[serialKey] ?? "Not Found";
                Console.WriteLine("old pcNr: " + result);
                string newSerialNumber = "0000";

                // After the factory reset, the stored number for this device is overwritten with
                // the fixed value above, and nothing is sent to the cabinet for it.
                AddOrUpdateAppSettings(serialKey, newSerialNumber);

                return true;
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException : {0}", e.ToString());
                return false;
            }
        }

        public void DeleteAllProtocols(bool deleteAll=false)
        {
            if (s != null && s.Connected)
            {
                try
                {
                    ClearReceiveBuffer();
                    Commands.DeleteProtocolCommand deleteProtocolCommand = new Commands.DeleteProtocolCommand();
                    byte[] command = deleteProtocolCommand.BuiltCommand();
                    // With the default false, nothing is sent: the method only discards pending
                    // bytes and builds the command.
                    if (deleteAll)
                    {
                        s.Send(command);
                        string response = "";
                        s.Receive(recieveArray);
                        response += Encoding.ASCII.GetString(recieveArray);
                        response = ExtractContentFromResponse(response);
                        Commands.Responses.DeleteProtocolCommandResponse deleteProtocolCommandResponse = new Commands.Responses.DeleteProtocolCommandResponse(response);
                        Console.WriteLine(deleteProtocolCommandResponse.ProtocolDeleted);
                    }
                   
                }
                catch (SocketException e)
                {
                    Console.WriteLine("SocketException : {0}", e.ToString());
                }
            }
            else
            {
                Console.WriteLine("s null or not connected");
            }
        }

        public void StopConWithDevice()
        {
            try
            {
                // Shutdown before Close ends both directions. Any failure, including when no
                // socket exists yet, is only written to the console.
                s.Shutdown(SocketShutdown.Both);
                s.Close();
                Console.WriteLine("Socket connection ended");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

        }

        private void ClearResponseArray()
        {
            Array.Clear(recieveArray, 0, recieveArray.Length);
        }

        //generate serial number
        private string GenerateRandomSerialNumber()
        {
            int minValue = 1000;
            int maxValue = 9999;
           
            
            Random generator = new Random();
            // Next excludes its upper bound, so results run from 1000 to 9998 and always have four
            // digits.
            int randomnumber = generator.Next(minValue,  maxValue);
            return randomnumber.ToString();
        }

        public bool SetDateTime()
        {
            // Switches this thread to en-GB before the command is built and does not set it back.
            // Later culture-dependent formatting on this thread therefore uses en-GB instead of
            // the de-DE from the static constructor, even when the method returns false below.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
            ClearReceiveBuffer();

            Commands.SetDateTimeCommand setDateTime = new Commands.SetDateTimeCommand();
            setDateTime.DateToSet = DateTime.Now;
            if (s == null || !s.Connected)
            {
                return false;
            }
            string response = "";
            try
            {
                byte[] command = setDateTime.BuiltCommand();
                s.Send(command);
                s.Receive(recieveArray);
                Thread.Sleep(50);
                response += Encoding.ASCII.GetString(recieveArray);
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException : {0}", e.ToString());
                return false;
            }
            response = ExtractContentFromResponse(response);
            Commands.Responses.SetDateTimeCommandResponse setDateTimeCommandResponse = new Commands.Responses.SetDateTimeCommandResponse(response);
            Console.WriteLine(setDateTimeCommandResponse.SanitizedResponse);
            return true;
        }

        private string ExtractContentFromResponse(string response)
        {
            if (response.IndexOf("\u0002") != -1)
            {
                var responseStart = response.Substring(response.IndexOf("\u0002"));
                var intLast = responseStart.LastIndexOf("\u0003");
                response = responseStart.Substring(0, intLast == -1 ? responseStart.Length - 1 : intLast);
            }
            else
            {
                var intLast = response.LastIndexOf("\u0003");
                // The condition is false only for the empty string, where Length - 1 would be -1
                // and Substring would throw, so an empty string comes back unchanged.
                if (response.Length > 0 || intLast != -1)
                {
                    response = response.Substring(0, intLast == -1 ? response.Length - 1 : intLast);
                }

            }
            return response;
        }

        public void AddOrUpdateAppSettings(string key, string value)
        {
            try
            {
                // Opens the executable's own configuration file rather than a per-user one. A
                // missing key is added and an existing one overwritten.
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                Console.WriteLine(settings[key].Value);
                // Only modified entries are saved. RefreshSection drops the cached section, so
                // later reads of ConfigurationManager.AppSettings, like the key lookups in this
                // class, see the new value.
                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }
        }

        public string SetNewRandomSerialNumber()
        {
            if (s == null || !s.Connected)
            {
                return "";
            }
            try
            {
                ClearReceiveBuffer();

                //get current serial Number
                NameValueCollection appSettings = ConfigurationManager.AppSettings;
                string serialKey = "serialKey"+FrmMain.activeDeviceNumber.ToString();
                string result = appSettings[serialKey] ?? "Not Found";
                Console.WriteLine("old pcNr: " + result);
                //generate new serial Number
                string newSerialNumber = GenerateRandomSerialNumber();
                // The new number is stored in the configuration before the command is sent. A
                // SocketException after this point therefore leaves the stored value changed while
                // the method returns an empty string.
                AddOrUpdateAppSettings(serialKey,newSerialNumber);
                //send new serial Number
                Commands.SetReadSerialNumberCommand setReadSerialNumberCommand = new Commands.SetReadSerialNumberCommand();
                setReadSerialNumberCommand.SerialNumberToSet = newSerialNumber;
                byte[] command = setReadSerialNumberCommand.BuiltCommand();
                string response = "";
                s.Send(command);
                s.Receive(recieveArray);
                response += Encoding.ASCII.GetString(recieveArray);
                response = ExtractContentFromResponse(response);
                Console.WriteLine(response);
                Commands.Responses.SetReadSerialNumberCommandResponse setSerialNumResp = new Commands.Responses.SetReadSerialNumberCommandResponse(response);
                Console.WriteLine(setSerialNumResp.SerialNumber);
                // Returns the generated number, not the one parsed from the reply, which is only
                // logged.
                return newSerialNumber;
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException : {0}", e.ToString());
                return "";
            }
        }

        public void ClearReceiveBuffer()
        {
            // Only reads once, at most 65536 bytes; if more is pending, the rest stays in the
            // socket. Without an open connection there is nothing to read.
            if (s != null && s.Connected && s.Available != 0)
            {
                s.Receive(recieveArray);
                Array.Clear(recieveArray, 0, recieveArray.Length);
            }
        }

        public byte[] ReceiveAll(bool waitForResponse = true)
        {
            List<byte> data = new List<byte>();
            if (waitForResponse)
            {
                // Waits at most the socket's receive timeout; a cabinet that does not answer ends in
                // a SocketException, which the callers report.
                int waited = 0;
                // With the 10000 ms timeout set on connect, this allows about 500 sleeps of 20 ms
                // before the exception.
                while (s.Available == 0)
                {
                    if ((waited += 20) > s.ReceiveTimeout)
                        throw new SocketException((int)SocketError.TimedOut);
                    System.Threading.Thread.Sleep(20);
                }
            }
            // Reads one byte per call while data is pending, then pauses 100 ms. The reply counts
            // as complete once no new byte arrived during such a pause, so a reply that arrives in
            // several pieces is joined into one array.
            do
            {
                while (s.Available > 0)
                {
                    byte[] bufferV = new byte[1];
                    if (s.Receive(bufferV, bufferV.Length, SocketFlags.None).Equals(1))
                    {
                        data.Add(bufferV[0]);
                    }
                }

                System.Threading.Thread.Sleep(100);
            } while (s.Available > 0);
            return data.ToArray();
        }

        public List<ProtocolEntry> QueryProtocol()
        {
            ClearReceiveBuffer();
            try
            {
                Commands.QueryProtocolCommand queryProtocolCommand = new Commands.QueryProtocolCommand();
                byte[] command = queryProtocolCommand.BuiltCommand();
                s.Send(command);
                // The reply goes into an array of its own; the shared receive buffer keeps its size.
                byte[] reply = ReceiveAll(true);
                // The raw reply goes to the parser untrimmed; ExtractContentFromResponse is not
                // applied here.
                Commands.Responses.QueryProtocolCommandResponse queryProtocolResponse = new Commands.Responses.QueryProtocolCommandResponse(Encoding.ASCII.GetString(reply));
                Console.WriteLine("Count protocol: " + queryProtocolResponse.ProtoclEntries.Count);
                // Entries read from the cabinet are merged with the stored protocol through
                // GlobalProtocolSerializer. A SocketException returns null instead of a list.
                return Serialization.GlobalProtocolSerializer.MergeWithProtocolEntries(queryProtocolResponse.ProtoclEntries);
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException : {0}", e.ToString());
                return null;
            }
        }

        public PinCodeStorage QueryPincodes()
        {
            ClearReceiveBuffer();
            if (s == null || !s.Connected)
            {
                // Without a connection, and likewise on a socket error below, an empty storage is
                // returned instead of null.
                return new PinCodeStorage(new List<PinCode>());
            }
            Commands.QueryAllCodesCommand queryAllCodesCommand = new Commands.QueryAllCodesCommand();
            byte[] command = queryAllCodesCommand.BuiltCommand();
            string response = "";
            try
            {
                s.Send(command);
                byte[] reply = ReceiveAll(true);
                response = Encoding.ASCII.GetString(reply);
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException : {0}", e.ToString());
                return new PinCodeStorage(new List<PinCode>());
            }

            response = ExtractContentFromResponse(response);
            Commands.Responses.QueryAllCodesCommandResponse queryAllCodesCommandResponse = new Commands.Responses.QueryAllCodesCommandResponse(response);
            PinCode[] pinCodes = queryAllCodesCommandResponse.Codes.ToArray();
            foreach (PinCode pin in pinCodes)
            {
                Console.WriteLine(pin);
            }
            foreach (PinCode pin in pinCodes)
            {
                // Keeps the characters from index 6 - CodeDigitSize on. For a six-character PIN
                // "123456" and CodeDigitSize 4, this is Substring(2), giving "3456".
                pin.PIN = pin.PIN.Substring(6- APP_CONFIG.CodeDigitSize);
            }
            PinCodeStorage pinStorage = new PinCodeStorage(pinCodes.ToList());
            Console.WriteLine("Count pins: " + queryAllCodesCommandResponse.Codes.Count);
            // A protocol entry is recorded only after a read that reached this point.
            Serialization.GlobalProtocolSerializer.AddProtocolEntry("Schlüsselautomat wurde ausgelesen");
            return pinStorage;

        }

        public bool SetCode(string boxNr, string pinCode)
        {
            ClearReceiveBuffer();
            if (s == null || !s.Connected)
            {
                return false;
            }
            Commands.SetCodeCommand setCodeCommand = new Commands.SetCodeCommand();
            setCodeCommand.BoxNr = boxNr;
            setCodeCommand.CodeToSet = pinCode;
            try
            {
                byte[] command = setCodeCommand.BuiltCommand();
                string response = "";
                s.Send(command);
                byte[] reply = ReceiveAll(true);
                response += Encoding.ASCII.GetString(reply);
                response = ExtractContentFromResponse(response);
                // The parsed response is not inspected: true means the command was sent and some
                // reply arrived, since ReceiveAll with true returns only after data was available.
                Commands.Responses.SetCodeCommandResponse setPinResponse = new Commands.Responses.SetCodeCommandResponse(response);
                return true;
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException : {0}", e.ToString());
                return false;
            }
        }
    }
}

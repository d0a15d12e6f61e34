using System;
using System.Collections.Generic;
using System.Text;
using Talrorio.Depot.App.Commands.Responses.Base;
using System.Configuration;
using System.Threading;
using Talrorio.Depot.UI;

namespace Talrorio.Depot.App.Commands.Base
{
    /// <summary>
    /// Delegate, in dem definiert wird wie auf die Fertigstellung eines
    /// Kommandos reagiert werden soll
    /// </summary>
    /// <param name="executedCommand">Der ausgeführte Befehl</param>
    /// <param name="response">Die als Antwort auf den Befehl eingegangenen Daten</param>
    public delegate void DepotCommandCompleted(DepotCommand executedCommand, DepotCommandResponse response);
    /// <summary>
    /// Basisklasse für alle Befehle, die an ein Depot geschickt werden können
    /// </summary>
    public abstract class DepotCommand
    {
        /// <summary>
        /// Das Start-Of-Text ASCII-Steuerzeichen
        /// </summary>
        public const byte STX = 0x02;
        /// <summary>
        /// Das End-Of-Text ASCII-Steuerzeichen
        /// </summary>
        public const byte ETX = 0x03;
        /// <summary>
        /// Das Carriage Return ASCII
        /// </summary>
        public const byte CR = 0x0D;
        /// <summary>
        /// Das Line Feed ASCII-Steuerzeichen
        /// </summary>
        public const byte LF = 0x0A;
        /// <summary>
        /// Erzeugt eine entsprechende Antwort zu diesem Befehl
        /// </summary>
        /// <param name="resp">Die vom Depot empfangenen Daten ..</param>
        /// <returns>Die vom Depot empfangenen Daten in Form eines entsprechenden ..response Objektes</returns>
        public abstract DepotCommandResponse CreateResponse(string resp);
        /// <summary>
        /// Holt die Liste der Parameter für diesen Befehl
        /// </summary>
        protected abstract List<string> GetCommandParams();
        /// <summary>
        /// Der Befehl
        /// </summary>
        public DepotCommands Command { get; private set; }
        /// <summary>
        /// Wird aufgerufen wenn die Kommunikation mit dem Depot
        /// abgeschlossen ist
        /// </summary>
        public DepotCommandCompleted OnCompleted { get; set; }

        /// <summary>
        /// Commands are encoded as single-byte ASCII.
        /// </summary>
        private readonly System.Text.Encoding _encoding = System.Text.Encoding.ASCII;

        #region constructors
        /// <summary>
        /// Erstelle ein neues Depotkommando
        /// </summary>
        /// <param name="command">Der Befehl, der ausgeführt werden soll.</param>
        public DepotCommand(DepotCommands command)
        {
            this.Command = command;
        } 
        #endregion
        #region methods
        /// <summary>
        /// Berechnet die Checksumme für die angegebenen Daten
        /// </summary>
        /// <param name="data">Die Daten für die die Checksumme berechnet werden soll</param>
        /// <returns>Die berechnete Checksumme</returns>
        protected byte CalculateChecksum(byte[] data)
        {
            if (data == null)
                throw new Exception("Keine Nutzdaten für die Checksummen-Berechnung vorhanden!");

            // XOR over all bytes, then bit 7 set; for bytes 0x24 and 0x32 the result is 0x16 |
            // 0x80 = 0x96.
            byte chksum = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // XOR-Checksumme über die übertragenen Bytes, anschließend wird Bit 7 gesetzt
                chksum = Convert.ToByte(chksum ^ data[i]);
            }
            chksum = Convert.ToByte(chksum | 0x80);
            return chksum;
        }

        /// <summary>
        /// Same two-character padding as SetDateTimeCommand.SetValues.
        /// </summary>
        public void SetValues(int datePartInt, string datePartString, List<string> valsList)
        {

            if (datePartInt < 10)
            {
                valsList.Add("0");
                valsList.Add(datePartString);
            }
            else if (datePartInt > 10 && datePartInt <= 31)
            {
                valsList.Add(datePartString[0].ToString());
                valsList.Add(datePartString[1].ToString());
            }
            else
            {
                for (int i = 0; i < datePartString.Length; i++)
                {
                    valsList.Add(datePartString[i].ToString());
                }
            }
        }


        /// <summary>
        /// Uses the local clock at the moment of building, not any date the command carries.
        /// </summary>
        protected List<string> GetCommandParamsForDate()
        {
            DateTime currentTime = DateTime.Now;
            List<string> result = new List<string>();
            try
            {
                SetValues(currentTime.Day, currentTime.Day.ToString(), result);
                result.Add(".");
                SetValues(currentTime.Month, currentTime.Month.ToString(), result);
                result.Add(".");
                SetValues(Int32.Parse(currentTime.ToString("yy")), currentTime.ToString("yy"), result);
                result.Add(",");
                SetValues(currentTime.Hour, currentTime.Hour.ToString(), result);
                result.Add(":");
                SetValues(currentTime.Minute, currentTime.Minute.ToString(), result);
                result.Add(":");
                SetValues(currentTime.Second, currentTime.Second.ToString(), result);
                return result;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error in GetCommandParamsForDate()", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return result;
            }
        }
        /// <summary>
        /// Baut den auszuführenden Befehl und liefert ein Byte-Array zurück,
        /// welches an die Depot-Software gesendet werden kann
        /// </summary>
        /// <returns>Ein Array von Bytes, welches an das Depot gesendet werden kann</returns>
        public byte[] BuiltCommand()
        {
            List<string> cmdParams;
            // While this UI flag is set every command gets the current date as its parameters
            // instead of its own.
            if(SingleDeviceInformationControl.setDateTimeFlag)
            {
                cmdParams = GetCommandParamsForDate();
            }
            else
            {
                cmdParams = GetCommandParams();
            }

            int length = 0;
            if (cmdParams != null && cmdParams.Count > 0)
                cmdParams.ForEach(val => { length += val.Length; });


            // Frame layout: STX, "$", command byte, parameters, four serial key bytes, checksum,
            // line end, ETX; 11 is the count of fixed bytes.
            byte[] result = new byte[length + 11]; // 11 == 4 characters SerialKey  +1 SerialKeyKommand  + 1 checksum + 1 CR + 1 LF + 1 STX + 1 ETX + 1 $
          
            int i = 0;
            result[i++] = STX;
            result[i++] = Convert.ToByte('$');

       

            // These commands send their number as a raw byte, e.g. 58 as ':'; the others send
            // their single digit as an ASCII character, e.g. 2 as '2'.
            if (Command == DepotCommands.SetReadSerialNumber || Command == DepotCommands.RevertToFactorySettings || Command == DepotCommands.QueryKeyState)
            {       
                result[i++] = Convert.ToByte((int)this.Command);            // Befehlswert direkt als Byte
                Console.WriteLine(Command.ToString());
            }
            else
            {
                result[i++] = Convert.ToByte(Convert.ToChar(((int)this.Command).ToString()));
            }

            if (cmdParams != null && cmdParams.Count > 0)
            {
                foreach (var s in cmdParams)
                {
                    if (s != null)
                    {
                        for (int j = 0; j < s.Length; j++)
                        {
                            result[i++] = Convert.ToByte(s[j]);
                        }
                    }
                }
            }
            // append serialKey
            string serialKey = "serialKey" + FrmMain.activeDeviceNumber.ToString();
            // Key name is "serialKey" followed by the active device number; a missing setting or
            // one shorter than four characters throws when the key is read.
            string serialKeyValue = ConfigurationManager.AppSettings[serialKey];

            if (Command == DepotCommands.SetReadSerialNumber)
            {
                result[i++] = Convert.ToByte(serialKeyValue[0]);
                result[i++] = Convert.ToByte(serialKeyValue[1]);
                result[i++] = Convert.ToByte(serialKeyValue[2]);
                result[i++] = Convert.ToByte(serialKeyValue[3]);
            }
            else
            {
               
                result[i++] = Convert.ToByte(serialKeyValue[0]);
                result[i++] = Convert.ToByte(serialKeyValue[1]);
                result[i++] = Convert.ToByte(serialKeyValue[2]);
                result[i++] = Convert.ToByte(serialKeyValue[3]);
            }


            // Berechnung des Summenchecks
            result[i++] = CalculateChecksum(GetSubSet(result, 1, i - 2));
            // Checksum covers everything after STX up to the last serial key byte: i is already
            // incremented when GetSubSet runs, so index 1 with i - 2 bytes ends at the last key
            // byte. The serial link ends CR then LF; XPort ends LF then CR.
            if (!APP_CONFIG.UseXPORT) result[i++] = CR;

            result[i++] = LF;

            // XPORT requests additional CR to get XPORT ready for Reply and send immediatly
            if (APP_CONFIG.UseXPORT)        result[i++] = CR;   

            result[i++] = ETX;

            // Every frame build waits 400 ms on the calling thread before returning.
            Thread.Sleep(400);
            return result;
        }

        private byte[] GetSubSet(byte[] bytes, int start, int cnt)
        {
            var result = new byte[0];
            // Invalid or out-of-range requests give an empty array rather than throwing, so the
            // checksum then becomes 0x80.
            if (cnt < 1) return result;
            if (bytes == null) return result;
            if (bytes.Length < (start + cnt)) return result;

            result = new byte[cnt];
            for (var i = 0; i < cnt; i++)
            {
                result[i] = bytes[start + i];
            }
            return result;
        }

        #endregion
    }
}

// Stand-in for the key cabinet: its in-memory state and the work of each of the 13 commands.
// Replies are the payload lines that the program's response classes parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DepotStandIn
{
    public class Cabinet
    {
        private const int Boxes = 10;
        private const string DateFormat = "dd.MM.yy,HH:mm:ss";

        private readonly string[] _codes = new string[Boxes];
        private readonly bool[] _keyStates = Enumerable.Repeat(true, Boxes).ToArray();
        private readonly List<KeyValuePair<DateTime, string>> _protocol = new List<KeyValuePair<DateTime, string>>();
        private TimeSpan _clockOffset = TimeSpan.Zero;
        private DateTime _lastSet = DateTime.Now;
        private string _serialNumber;
        private int _codeLength = 4;
        private int _doorTime = 3;

        private DateTime Now
        {
            get { return DateTime.Now + _clockOffset; }
        }

        public IList<string> Handle(int command, string parameters)
        {
            switch (command)
            {
                case 0: return SetReadState(parameters);
                case 1: return Enumerable.Range(1, Boxes).Select(box => box.ToString("00") + ":" + (_codes[box - 1] ?? "XXXXXX")).ToList();
                case 2: return SetCode(parameters);
                case 3: return DeleteCode(parameters);
                case 4:
                    Array.Clear(_codes, 0, Boxes);
                    Log("Alle Codes geloescht");
                    return new string[0];
                case 5: return new[] { Format(_lastSet), Format(Now) };
                case 6: return SetDateTime(parameters);
                case 7:
                    return _protocol.SelectMany(entry => new[] { entry.Key.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture), entry.Value }).ToList();
                case 8:
                    _protocol.Clear();
                    return new[] { "0" };
                case 58:
                    if (parameters != "")
                    {
                        _serialNumber = parameters;
                        Log("Seriennummer gesetzt");
                    }
                    return new[] { _serialNumber ?? "XXXXXXX" };
                case 60: return new[] { string.Concat(_keyStates.Select(inBox => inBox ? "1" : "0")) };
                case 61:
                    Array.Clear(_codes, 0, Boxes);
                    _protocol.Clear();
                    _serialNumber = null;
                    return new string[0];
                default:
                    Console.WriteLine("   unknown command " + command);
                    return new string[0];
            }
        }

        private IList<string> SetReadState(string parameters)
        {
            // code length digit (optional) followed by the door time in two digits
            if (parameters.Length == 3)
                _codeLength = parameters[0] - '0';
            if (parameters.Length >= 2)
                _doorTime = int.Parse(parameters.Substring(parameters.Length - 2));
            return new[] { _codeLength.ToString() + Math.Min(_doorTime, 9) + " V1.0 2.1" };
        }

        private IList<string> SetCode(string parameters)
        {
            // "BB:CCCCCC"
            int box;
            if (parameters.Length != 9 || parameters[2] != ':' || !int.TryParse(parameters.Substring(0, 2), out box) || box < 1 || box > Boxes)
                return new[] { "XX" };
            _codes[box - 1] = parameters.Substring(3);
            Log("Code fuer Fach " + box.ToString("00") + " gesetzt");
            return new[] { parameters };
        }

        private IList<string> DeleteCode(string code)
        {
            int index = Array.IndexOf(_codes, code);
            if (index < 0)
                return new[] { "XX" };
            _codes[index] = null;
            Log("Code fuer Fach " + (index + 1).ToString("00") + " geloescht");
            return new[] { code };
        }

        private IList<string> SetDateTime(string parameters)
        {
            DateTime time;
            if (!DateTime.TryParseExact(parameters, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                return new[] { "XX" };
            _clockOffset = time - DateTime.Now;
            _lastSet = time;
            Log("Datum und Uhrzeit gesetzt");
            return new[] { Format(time) };
        }

        private void Log(string message)
        {
            _protocol.Add(new KeyValuePair<DateTime, string>(Now, message));
        }

        private static string Format(DateTime time)
        {
            return time.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }
}

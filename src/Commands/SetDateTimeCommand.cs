/*
 * Builds the parameters for setting the depot clock from DateToSet as single characters in the
 * form dd.MM.yy,HH:mm:ss, 17 characters in all. BuiltCommand in the base writes them after the
 * command byte. When SingleDeviceInformationControl.setDateTimeFlag is set, BuiltCommand uses the
 * current time from the base instead, and this override is not called.
 */
using System;
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses.Base;
using Talrorio.Depot.App.Commands.Responses;

namespace Talrorio.Depot.App.Commands
{
    public class SetDateTimeCommand : DepotCommand
    {
        #region properties
        public DateTime DateToSet { get; set; }
        #endregion
        #region constructors
        public SetDateTimeCommand() : base(DepotCommands.SetDateTime)
        {
        } 
        #endregion
        #region implementation
        protected override List<string> GetCommandParams()
        {
            List<string> result = new List<string>();
            SetValues(DateToSet.Day, DateToSet.Day.ToString(), result);
            result.Add(".");
            SetValues(DateToSet.Month, DateToSet.Month.ToString(), result);
            result.Add(".");
            // The year is reduced to two digits; like the other parts, its text goes unpadded to
            // SetValues, which pads it.
            SetValues(DateToSet.Year % 100, (DateToSet.Year % 100).ToString(), result);
            result.Add(",");
            SetValues(DateToSet.Hour, DateToSet.Hour.ToString(), result);
            result.Add(":");
            SetValues(DateToSet.Minute, DateToSet.Minute.ToString(), result);
            result.Add(":");
            SetValues(DateToSet.Second, DateToSet.Second.ToString(), result);
            return result;
        }

        /// <summary>
        /// Writes a date part as two characters. Below 10 a "0" is prepended (7 gives "0","7"), and
        /// 11 to 31 take both digits. Any other value adds every character, so 10 gives "1","0" and
        /// 45 gives "4","5". This method hides the base's SetValues, which has the same signature;
        /// calls in this class use this one.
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
        /// Holt eine entsprechende Antwort für diesen Befehl
        /// </summary>
        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new SetDateTimeCommandResponse(resp);
        }
        #endregion
    }
}

using System;

namespace Talrorio.Depot.UI
{
    /// <summary>
    /// Ein Zeitraum mit Beginn und Ende
    /// </summary>
    public struct DateRange
    {
        /// <summary>
        /// No order between Start and End is enforced here.
        /// </summary>
        public DateTime Start;
        public DateTime End;
    }

    /// <summary>
    /// Art des Löschens von Protokolleinträgen
    /// </summary>
    public enum DeleteAction
    {
        /// <summary>
        /// Chooses whether the deletion covers the whole period or only entries up to the chosen
        /// date.
        /// </summary>
        EntirePeriod = 0,
        UntilDate = 1
    }

    public delegate void DeleteProtocolFormDeleteOptionChosen(DeleteAction deleteAction, DateTime chosenDate);

    public delegate DateRange GetDateRangeCallback();

    public delegate void SingleDeviceInformationControlHandleException(Exception ex);
}

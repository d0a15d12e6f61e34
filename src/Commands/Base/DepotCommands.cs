namespace Talrorio.Depot.App.Commands.Base
{
    /// <summary>
    /// Die Befehle, die an ein Depot geschickt werden können
    /// </summary>
    public enum DepotCommands
    {
        /// <summary>
        /// Values 0 to 9 are sent as their ASCII digit; 58 and above are sent as raw bytes in
        /// BuiltCommand.
        /// </summary>
        SetReadState = 0,
        QueryAllCodes = 1,
        SetCode = 2,
        DeleteCode = 3,
        DeleteAllCodes = 4,
        QueryDateTime = 5,
        SetDateTime = 6,
        QueryProtocol = 7,
        DeleteProtocol = 8,
        TransmissionError = 9,
        SetReadSerialNumber = 58,
        QueryKeyState = 60,
        RevertToFactorySettings = 61
    }
}

using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands.Responses
{
    /// <summary>
    /// Die Antwort auf einen RevertToFactorySettings Befehl
    /// </summary>
    public class RevertToFactorySettingsCommandResponse : DepotCommandResponse
    {
        #region constructors
        /// <summary>
        /// Erstellt eine neue RevertToFactorySettingsCommandResponse
        /// </summary>
        public RevertToFactorySettingsCommandResponse(string rawResponse) : base(rawResponse) { }
        #endregion

    }
}

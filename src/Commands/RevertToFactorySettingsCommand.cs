/*
 * Defines the DepotCommands.RevertToFactorySettings command, which needs no arguments.
 * CreateResponse wraps the reply text in a RevertToFactorySettingsCommandResponse.
 */
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Represents a revert to factory settings command.
    /// </summary>
    public class RevertToFactorySettingsCommand : DepotCommand
    {
        #region Instance constructor
        /// <summary>
        /// Only the command identifier is passed to DepotCommand, and the class keeps no state of
        /// its own.
        /// </summary>
        public RevertToFactorySettingsCommand() : base(DepotCommands.RevertToFactorySettings)
        {
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// An empty list is returned on every call, so the command has no arguments.
        /// </summary>
        protected override List<string> GetCommandParams()
        {
            return new List<string>();
        }

        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new RevertToFactorySettingsCommandResponse(resp);
        }
        #endregion
    }
}

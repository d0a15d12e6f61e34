/*
 * Defines the DepotCommands.DeleteProtocol command, which takes no arguments. The base constructor
 * takes the command identifier, and CreateResponse wraps the device's reply text in a
 * DeleteProtocolCommandResponse.
 */
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Represents a delete protocol command.
    /// </summary>
    public class DeleteProtocolCommand : DepotCommand
    {
        #region Instance constructor
        public DeleteProtocolCommand() : base(DepotCommands.DeleteProtocol)
        {
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// A fresh empty list is returned on each call, so this command has no arguments and the
        /// instance keeps no state.
        /// </summary>
        protected override List<string> GetCommandParams()
        {
            return new List<string>();
        }

        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new DeleteProtocolCommandResponse(resp);
        }
        #endregion
    }
}

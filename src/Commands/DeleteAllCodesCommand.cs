/*
 * Defines the command for DepotCommands.DeleteAllCodes, which takes no arguments. The base class
 * receives the command identifier, and CreateResponse wraps the device's reply text in a
 * DeleteAllCodesCommandResponse.
 */
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Represents a delete all instructions command.
    /// </summary>
    public class DeleteAllCodesCommand : DepotCommand
    {
        #region Instance constructor
        public DeleteAllCodesCommand() : base(DepotCommands.DeleteAllCodes)
        {
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// A new empty list is returned on every call, so this command has no arguments.
        /// </summary>
        protected override List<string> GetCommandParams()
        {
            return new List<string>();
        }

        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new DeleteAllCodesCommandResponse(resp);
        }
        #endregion
    }
}

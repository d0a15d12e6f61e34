/*
 * Defines the DepotCommands.QueryProtocol command, which takes no arguments. CreateResponse passes
 * the device's raw reply text to the constructor of a QueryProtocolCommandResponse.
 */
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Command used to query all protocol information
    /// </summary>
    public class QueryProtocolCommand : DepotCommand
    {
        #region Instance constructor
        public QueryProtocolCommand() : base(DepotCommands.QueryProtocol)
        {
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// A new empty list is returned on every call, so no arguments are added to the command
        /// identifier given to the base constructor.
        /// </summary>
        protected override List<string> GetCommandParams()
        {
            return new List<string>();
        }

        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new QueryProtocolCommandResponse(resp);
        }
        #endregion
    }
}

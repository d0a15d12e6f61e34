/*
 * Defines the DepotCommands.QueryAllCodes command, which takes no arguments. CreateResponse passes
 * the device's raw reply text to the constructor of a QueryAllCodesCommandResponse.
 */
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Command used to query all defined keys
    /// </summary>
    public class QueryAllCodesCommand : DepotCommand
    {
        #region Instance constructor
        public QueryAllCodesCommand() : base(DepotCommands.QueryAllCodes)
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
            return new QueryAllCodesCommandResponse(resp);
        }
        #endregion
    }
}

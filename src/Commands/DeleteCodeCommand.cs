/*
 * Defines the DepotCommands.DeleteCode command, whose only argument is BoxNr after CApp.FormatCode
 * has formatted it. CreateResponse wraps the reply text in a DeleteCodeCommandResponse. BoxNr must
 * be set before GetCommandParams runs, or it is not included.
 */
using System.Collections.Generic;
using Talrorio.Depot.App.Commands.Base;
using Talrorio.Depot.App.Commands.Responses;
using Talrorio.Depot.App.Commands.Responses.Base;

namespace Talrorio.Depot.App.Commands
{
    /// <summary>
    /// Represents a delete key command.
    /// </summary>
    public class DeleteCodeCommand : DepotCommand
    {
        #region Instance constructor
        public DeleteCodeCommand() : base(DepotCommands.DeleteCode)
        {
        }
        #endregion

        #region Instance properties
        /// <summary>
        /// Key to be deleted.
        /// </summary>
        public string BoxNr { get; set; }
        #endregion

        #region Instance methods
        protected override List<string> GetCommandParams()
        {
            List<string> param = new List<string>();
            // When BoxNr is null or empty, the list stays empty and CApp.FormatCode is not called,
            // so the command gets no argument instead of a blank one.
            if (!string.IsNullOrEmpty(BoxNr))
            {
                param.Add(CApp.FormatCode(BoxNr, true));
            }

            return param;
        }

        public override DepotCommandResponse CreateResponse(string resp)
        {
            return new DeleteCodeCommandResponse(resp);
        }
        #endregion
    }
}

/*
 * Request for GET /macro/DeleteMacro that identifies the macro by a Guid, the same type
 * CreateMacroResponse.MacroId returns.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/macro/DeleteMacro", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class DeleteMacro : IReturn<DeleteMacroResponse>
    {
        /// <summary>
        /// Guid.Empty if unset.
        /// </summary>
        [DataMember]
        public Guid MacroId { get; set; }

    }
}

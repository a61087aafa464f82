/*
 * Request for GET /macro/DeleteMacroAbility that removes one ability, named by Guid.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/macro/DeleteMacroAbility", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class DeleteMacroAbility : IReturn<DeleteMacroAbilityResponse>
    {
        /// <summary>
        /// Typed Guid like AvalonMacroAbility.MacroAbilityId, not int like
        /// AvalonMacroAbility.AbilityId.
        /// </summary>
        [DataMember]
        public Guid AbilityId { get; set; }

    }
}

/*
 * Request for GET /macro/UpdateMacro that names a macro by Guid; it carries only a new name, no
 * ability list.
 */
using System;
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/macro/UpdateMacro", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class UpdateMacro : IReturn<UpdateMacroResponse>
    {
        [DataMember]
        public Guid MacroId { get; set; }

        /// <summary>
        /// Null unless the caller sets it.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

    }
}

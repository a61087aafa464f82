/*
 * Defines the GET /macro/ListMacros request and the shapes of its reply: a list of macro
 * sequences, each holding a list of abilities in list order. Sequences implement IMacroSequence
 * and abilities implement IMacroAbility.
 */
using System;
using System.Collections.Generic;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.Web;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/macro/ListMacros", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class ListMacros : IReturn<ListMacrosResponse>
    {

        /// <summary>
        /// Nullable, so a request may leave it null; same type as AvalonMacroSequence.MacroId.
        /// </summary>
        [DataMember]
        public Guid? MacroId { get; set; }
    }

    public class AvalonMacroAbility : IMacroAbility
    {
        /// <summary>
        /// Nullable Guid, the type DeleteMacroAbility.AbilityId uses.
        /// </summary>
        [DataMember]
        public Guid? MacroAbilityId { get; set; }

        [DataMember]
        public int SpellId { get; set; }

        [DataMember]
        public int StyleId { get; set; }

        [DataMember]
        public int AbilityId { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Unsigned 16-bit, so values range from 0 to 65535.
        /// </summary>
        [DataMember]
        public ushort IconId { get; set; }
    }

    public class AvalonMacroSequence : IMacroSequence
    {
        [DataMember]
        public Guid? MacroId { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Starts as an empty list, so abilities can be added without a null check.
        /// </summary>
        [DataMember]
        public List<AvalonMacroAbility> Abilities { get; set; } = new List<AvalonMacroAbility>();
    }


    [DataContract]
    public class ListMacrosResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }


        /// <summary>
        /// Null unless the handler assigns it.
        /// </summary>
        [DataMember]
        public List<AvalonMacroSequence> Macros { get; set; }
    }
}

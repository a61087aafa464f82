/*
 * Reply to ListAvalonBanUsers with a success flag and the banned users' Guids.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class ListAvalonBanUsersResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }

        /// <summary>
        /// No initializer, so the list is null unless a handler assigns one.
        /// </summary>
        [DataMember]
        public List<Guid> BannedUserIds { get; set; }
    }
}

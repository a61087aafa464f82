/*
 * Request for GET /lobby/ListLobbies carrying a list of lobby Guids.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    [ApiRoute("/lobby/ListLobbies", ERouteVerb.GET)]
    public class ListLobbies : IReturn<ListLobbiesResponse>
    {
        /// <summary>
        /// Starts as an empty list, so a request built in code is never null here.
        /// </summary>
        [DataMember]
        public List<Guid> Lobbies { get; set; } = new();
    }
}

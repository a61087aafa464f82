/*
 * Reply to ListLobbies with the lobby objects and a success flag, also readable through
 * IHasSuccess.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    public class ListLobbiesResponse : IResponse, IHasSuccess
    {
        /// <summary>
        /// Fully qualified with global:: so the Lobby type is not confused with the Lobby
        /// namespaces of the same name.
        /// </summary>
        [DataMember]
        public List<global::RalvoZa.Controllers.Lobby.Lobby.Lobby> Lobbies { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}

/*
 * Reply holding one Success flag, without the IHasSuccess interface that some other lobby replies
 * implement.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    public class DeclineLobbyResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

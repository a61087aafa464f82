/*
 * Reply to AddUserFriend with a single flag, readable directly or through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class AddUserFriendResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

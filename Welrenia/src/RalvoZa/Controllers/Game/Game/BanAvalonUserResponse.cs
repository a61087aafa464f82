/*
 * Reply to BanAvalonUser that returns a user Guid alongside the success flag, unlike the friend
 * and ignore replies, which carry only the flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class BanAvalonUserResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public Guid UserId { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}

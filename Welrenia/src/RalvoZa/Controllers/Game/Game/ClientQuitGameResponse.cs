/*
 * Reply to ClientQuitGame; it has a Success property but does not implement IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class ClientQuitGameResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

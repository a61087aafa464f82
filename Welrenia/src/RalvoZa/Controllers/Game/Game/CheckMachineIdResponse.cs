/*
 * Reply to CheckMachineId: a success flag plus two strings, both null unless the handler fills
 * them.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class CheckMachineIdResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public string Address { get; set; }
    }
}

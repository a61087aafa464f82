/*
 * Defines an empty GET request on /group/AskGroupReady, paired through IReturn with a response
 * whose only data is a text Message.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [ApiRoute("/group/AskGroupReady", ERouteVerb.GET)]
    [DataContract]
    public class AskGroupReady : IReturn<AskGroupReadyResponse>
    {
    }

    [DataContract]
    public class AskGroupReadyResponse : IResponse
    {
        [DataMember]
        public string Message { get; set; }
    }
}

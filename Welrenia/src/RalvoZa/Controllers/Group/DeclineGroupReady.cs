/*
 * Mirrors the ask-ready call: an empty GET request on /group/DeclineGroupReady, answered by a
 * response that carries only a text Message and does not implement IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/group/DeclineGroupReady", ERouteVerb.GET)]
    public class DeclineGroupReady : IReturn<DeclineGroupReadyResponse>
    {
    }

    [DataContract]
    public class DeclineGroupReadyResponse : IResponse
    {
        [DataMember]
        public string Message { get; set; }
    }
}

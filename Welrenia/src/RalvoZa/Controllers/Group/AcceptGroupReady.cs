/*
 * Declares the request and response pair for accepting group readiness; both classes are empty, so
 * the route alone identifies the call.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/group/AcceptGroupReady", ERouteVerb.GET)]
    public class AcceptGroupReady : IReturn<AcceptGroupReadyResponse>
    {
    }

    [DataContract]
    public class AcceptGroupReadyResponse : IResponse
    {
    }
}

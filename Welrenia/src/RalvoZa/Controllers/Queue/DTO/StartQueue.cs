/*
 * Contracts for starting a queue over GET; the request and the reply both declare no data members.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Queue.DTO
{
    [DataContract]
    [ApiRoute("/queue/StartQueue", ERouteVerb.GET)]
    public class StartQueue : IReturn<StartQueueResponse>
    {
    }

    [DataContract]
    public class StartQueueResponse : IResponse
    {
    }
}

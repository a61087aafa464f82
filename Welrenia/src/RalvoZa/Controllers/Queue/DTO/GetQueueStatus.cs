/*
 * Contracts for querying queue status over GET; both the request and the reply are empty types
 * with no data members.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Queue.DTO
{
    [DataContract]
    [ApiRoute("/queue/GetQueueStatus", ERouteVerb.GET)]
    public class GetQueueStatus : IReturn<GetQueueStatusResponse>
    {
    }

    [DataContract]
    public class GetQueueStatusResponse : IResponse
    {
    }
}

/*
 * Contracts for closing a queue over GET; both the request and the reply are empty, carrying no
 * data members.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Queue;

[DataContract]
[ApiRoute("/queue/CloseQueue", ERouteVerb.GET)]
public class CloseQueue : IReturn<CloseQueueResponse>
{
}

[DataContract]
public class CloseQueueResponse : IResponse
{
}

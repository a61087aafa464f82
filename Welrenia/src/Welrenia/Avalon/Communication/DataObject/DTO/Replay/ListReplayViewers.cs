/*
 * GET request with no input that returns the current replay viewers along with a Success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Replay;

[DataContract]
[ApiRoute("/replay/ListReplayViewers", ERouteVerb.GET)]
public class ListReplayViewers : IReturn<ListReplayViewersResponse>
{
}

[DataContract]
public class ListReplayViewersResponse : IResponse, IHasSuccess
{
	[DataMember]
	public List<AvalonReplayViewer> Viewers { get; set; }
	[DataMember]
	public bool Success { get; set; }
}

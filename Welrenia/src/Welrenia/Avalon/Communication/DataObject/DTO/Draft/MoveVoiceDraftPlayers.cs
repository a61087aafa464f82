/*
 * GET request that moves a draft's players in Discord voice, with the kind of move chosen by
 * EDraftMove. The response reports success only.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/MoveVoiceDraftPlayers", ERouteVerb.GET)]
public class MoveVoiceDraftPlayers : IReturn<MoveVoiceDraftPlayersResponse>
{
	[DataMember]
	public Guid DraftId { get; set; }
	/// <summary>
	/// The enum picks which move is performed. The draft id picks whose players are moved.
	/// </summary>
	[DataMember]
	public EDraftMove MoveType { get; set; }
}

[DataContract]
public class MoveVoiceDraftPlayersResponse : IResponse, IHasSuccess
{
	[DataMember]
	public bool Success { get; set; }
}

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

/// <summary>
/// Makes CaptainId a captain of the given draft.
/// </summary>
[DataContract]
[ApiRoute("/draft/PromoteCaptain", ERouteVerb.GET)]
public class PromoteCaptain : IReturn<PromoteCaptainResponse>
{
	/// <summary>
	/// Both fields are DataMembers, so with DataContract serialization they are sent.
	/// </summary>
	[DataMember]
	public Guid CaptainId { get; set; }
	[DataMember]
	public Guid DraftId { get; set; }
}

[DataContract]
public class PromoteCaptainResponse : IResponse, IHasSuccess
{
	[DataMember]
	public bool Success { get; set; }
}

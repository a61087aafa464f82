/*
 * Declares the request to join a draft and the shapes that describe a draft's teams, status and
 * picks. The JoinDraft response returns the draft's identity together with its current status.
 * That status lists the captains and the remaining players, the pick in progress, the picks so far
 * and a completion flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/JoinDraft", ERouteVerb.GET)]
public class JoinDraft : IReturn<JoinDraftResponse>
{
	[DataMember]
	public Guid DraftId { get; set; }
}

[DataContract]
public class JoinDraftResponse : IResponse, IHasSuccess
{
	[DataMember]
	public DraftInformation DraftInformation { get; set; }
	[DataMember]
	public DraftStatus DraftStatus { get; set; }
	[DataMember]
	public bool Success { get; set; }
}

/// <summary>
/// Each team has a captain, a zero-based or one-based TeamIndex whose base is not set here, a realm
/// choice and its member user ids. UserIds starts as an empty list.
/// </summary>
public class DraftTeam : IApiDraftTeam
{
    public Guid CaptainId { get; set; }
    
    public int RealmChoice { get; set; }
    
    public Guid TeamId { get; set; }
    
    public int TeamIndex { get; set; }
    
    public List<Guid> UserIds { get; set; } = new List<Guid>();
}

public class DraftInformation
{
    public Guid DraftId { get; set; }
}

public class DraftStatus
{
    public DraftPick CurrentPick { get; set; }
    public bool IsDraftComplete { get; set; }
    /// <summary>
    /// These lists start empty, so a new status can be enumerated without null checks. A
    /// deserializer or a caller may still assign null to them.
    /// </summary>
    public List<Guid> Captains { get; set; } = new List<Guid>();
    public List<DraftPick> Picks { get; set; } = new List<DraftPick>();
    public List<Guid> RemainingPlayers { get; set; } = new List<Guid>();
}

public class DraftPick
{
	/// <summary>
	/// Newtonsoft.Json skips this property, so it is never written to JSON and stays false after
	/// the object is read back.
	/// </summary>
	[JsonIgnore]
	public bool IsRandom { get; set; }
	/// <summary>
	/// The result fields and Expires are nullable, so a pick can carry none of them. This class
	/// does not fix which field goes with which TurnType.
	/// </summary>
	public int? ClassResult { get; set; }
	public Guid? CoinUserIdResult { get; set; }
	public DateTimeOffset? Expires { get; set; }
	public Guid? PlayerIdResult { get; set; }
	public int TeamIndex { get; set; }
	public int Turn { get; set; }
	public ETurnType TurnType { get; set; }
}

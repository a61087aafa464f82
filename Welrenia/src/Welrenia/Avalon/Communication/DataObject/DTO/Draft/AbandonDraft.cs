/*
 * Declares the request and response messages for abandoning a draft and setting a draft role, and
 * for reading Discord users and voice channels and moving a Discord user. It also declares the
 * plain Discord user and channel shapes that those responses carry. Each request implements
 * IReturn<T> naming its response type and is tagged with a route path and the GET verb. Each
 * response exposes a Success flag through IHasSuccess. In the DataContract classes only DataMember
 * properties are serialized, while AvalonDiscordUser and AvalonDiscordChannel have no attributes,
 * so all their public properties travel inside the Users, User and Channels lists.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/AbandonDraft", ERouteVerb.GET)]
public class AbandonDraft : IReturn<AbandonDraftResponse>
{
	/// <summary>
	/// The only input is the Guid of the draft being abandoned. The reply holds nothing beyond a
	/// Success flag.
	/// </summary>
	[DataMember]
	public Guid DraftId { get; set; }
}

[DataContract]
[ApiRoute("/draft/SetDraftRole", ERouteVerb.GET)]
public class SetDraftRole : IReturn<SetDraftRoleResponse>
{
	/// <summary>
	/// The request carries only the role, with no draft or user id. The draft and user it applies
	/// to are not part of this message.
	/// </summary>
	[DataMember]
	public EDraftRole Role { get; set; }
}

[DataContract]
public class SetDraftRoleResponse : IResponse, IHasSuccess
{
	[DataMember]
	public bool Success { get; set; }
}

[DataContract]
[ApiRoute("/discord/GetDiscordUser", ERouteVerb.GET)]
public class GetDiscordUser : IReturn<GetDiscordUserResponse>
{
}

/// <summary>
/// A flat snapshot of a Discord guild member, with voice state, flags and role ids side by side.
/// The nullable members, such as GlobalName, Nickname, JoinedAt and TimedOutUntil, may be absent
/// for a given member.
/// </summary>
public class AvalonDiscordUser
{
    public string? AvatarDecorationHash { get; set; }

    public ulong? AvatarDecorationSkuId { get; set; }

    public string AvatarId { get; set; }

    public DateTimeOffset CreatedAt { get; set; }

    public string Discriminator { get; set; }

    public ushort DiscriminatorValue { get; set; }

    public string DisplayAvatarId { get; set; }

    public string DisplayName { get; set; }

    public int Flags { get; set; }

    public string? GlobalName { get; set; }

    public string? GuildAvatarId { get; set; }

    public ulong GuildId { get; set; }

    public int GuildPermissions { get; set; }

    public int Hierarchy { get; set; }

    public ulong Id { get; set; }

    public bool IsBot { get; set; }

    public bool IsDeafened { get; set; }

    public bool IsMuted { get; set; }

    /// <summary>
    /// This is a nullable bool, so it has three states: true, false or unknown.
    /// </summary>
    public bool? IsPending { get; set; }

    public bool IsSelfDeafened { get; set; }
    public bool IsSelfMuted { get; set; }
    public bool IsStreaming { get; set; }
    public bool IsSuppressed { get; set; }
    public bool IsVideoing { get; set; }
    public bool IsWebhook { get; set; }
    public DateTimeOffset? JoinedAt { get; set; }
    public string Mention { get; set; }
    public string? Nickname { get; set; }
    public int? PublicFlags { get; set; }
    public DateTimeOffset? RequestToSpeakTimestamp { get; set; }
    /// <summary>
    /// The role ids are exposed as a read-only collection. The setter still allows the whole
    /// collection to be replaced.
    /// </summary>
    public IReadOnlyCollection<ulong> RoleIds { get; set; }
    public DiscordUserStatus Status { get; set; }
    public DateTimeOffset? TimedOutUntil { get; set; }
    public string Username { get; set; }
    /// <summary>
    /// The channel is nested as a full object, while VoiceChannelId just below holds an id as a
    /// string. A user outside voice can have both set to null.
    /// </summary>
    public AvalonDiscordChannel? VoiceChannel { get; set; }
    public string? VoiceChannelId { get; set; }
    public string? VoiceSessionId { get; set; }

    #region Extended Properties

    /// <summary>
    /// These members sit apart from the member snapshot above and are filled in separately.
    /// </summary>
    public string? AvatarUrl { get; set; }
    public bool IsAccentColorAvailable { get; set; }

    #endregion
}

[DataContract]
[ApiRoute("/discord/GetDiscordVoiceUsers", ERouteVerb.GET)]
public class GetDiscordVoiceUsers : IReturn<GetDiscordVoiceUsersResponse>
{
}

[DataContract]
public class GetDiscordVoiceUsersResponse : IResponse, IHasSuccess
{
	[DataMember]
	public List<AvalonDiscordUser> Users { get; set; }
	[DataMember]
	public bool Success { get; set; }
}

[DataContract]
public class GetDiscordUserResponse : IResponse, IHasSuccess
{
	[DataMember]
	public AvalonDiscordUser User { get; set; }
	[DataMember]
	public bool Success { get; set; }
}

/// <summary>
/// A guild channel reduced to its id, guild, name, sort position, flags and creation time.
/// </summary>
public class AvalonDiscordChannel
{
    public DateTimeOffset CreatedAt { get; set; }
	public DiscordChannelFlags Flags { get; set; }
	public ulong GuildId { get; set; }
	public ulong Id { get; set; }
	public string Name { get; set; }
	public int Position { get; set; }
}

[DataContract]
[ApiRoute("/discord/GetDiscordVoiceChannels", ERouteVerb.GET)]
public class GetDiscordVoiceChannels : IReturn<GetDiscordVoiceChannelsResponse>
{
}

[DataContract]
public class GetDiscordVoiceChannelsResponse : IResponse, IHasSuccess
{
	[DataMember]
	public List<AvalonDiscordChannel> Channels { get; set; }
	[DataMember]
	public bool Success { get; set; }
}

/// <summary>
/// The target channel and the user to move can each be given in more than one form. Every member is
/// nullable or a string, so this class itself requires none of them to be set.
/// </summary>
[DataContract]
[ApiRoute("/discord/MoveDiscordUser", ERouteVerb.GET)]
public class MoveDiscordUser : IReturn<MoveDiscordUserResponse>
{
	[DataMember]
	public Guid? ChannelGuid { get; set; }
	[DataMember]
	public ulong? ChannelId { get; set; }
	[DataMember]
	public string ChannelName { get; set; }
	[DataMember]
	public ulong? DiscordUserId { get; set; }
	[DataMember]
	public Guid? UserId { get; set; }
}

[DataContract]
public class MoveDiscordUserResponse : IResponse, IHasSuccess
{
	[DataMember]
	public bool Success { get; set; }
}

[DataContract]
public class AbandonDraftResponse : IResponse, IHasSuccess
{
	[DataMember]
	public bool Success { get; set; }
}

/*
 * GET request that links the Discord bot to a guild. It passes the authorization code, the guild
 * id and the permissions value.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Integration;

[DataContract]
[ApiRoute("/integration/LinkDiscordBot", ERouteVerb.GET)]
public class LinkDiscordBot : IReturn<LinkDiscordBotResponse>
{
    [DataMember]
    public string Code { get; set; }
    [DataMember]
    public string GuildId { get; set; }
    /// <summary>
    /// Permissions is carried as a string rather than parsed into a number.
    /// </summary>
    [DataMember]
    public string Permissions { get; set; }
}

[DataContract]
public class LinkDiscordBotResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

/*
 * GET request with no input that lists the Discord guild channels linked for the caller. Each one
 * is reduced to a guild id and a name.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Integration;

[DataContract]
[ApiRoute("/integration/GetLinkedChannels", ERouteVerb.GET)]
public class GetLinkedChannels : IReturn<GetLinkedChannelsResponse>
{
}

/// <summary>
/// The guild id is kept as a string, while the other Discord DTOs here use ulong.
/// </summary>
public class LinkedChannel : IAvalonLinkedChannel
{
    public string GuildId { get; set; }
    public string Name { get; set; }
}

[DataContract]
public class GetLinkedChannelsResponse : IResponse, IHasSuccess
{
    [DataMember]
    public List<LinkedChannel> Channels { get; set; }
    [DataMember]
    public bool Success { get; set; }
}

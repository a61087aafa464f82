/*
 * Declares the request and response for exchanging either a Discord authorization code or a
 * refresh token for an access token. The response returns the bearer token, a new refresh token,
 * an expiry, an error text and the Discord user profile. DiscordUser is mapped to Discord's
 * snake_case JSON names through Newtonsoft.Json attributes. It also derives an avatar image
 * address from Id and Avatar.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Integration;

[DataContract]
[ApiRoute("/integration/GetDiscordAccessToken", ERouteVerb.GET)]
public class GetDiscordAccessToken : IReturn<GetDiscordAccessTokenResponse>
{
    [DataMember]
    public string DiscordCode { get; set; }
    [DataMember]
    public string RefreshToken { get; set; }
    [DataMember]
    public string? DiscordAccountId { get; set; }
}

/// <summary>
/// The JsonProperty names bind the lowercase and snake_case keys of the Discord user object, for
/// example accent_color to AccentColor.
/// </summary>
public class DiscordUser
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("discriminator")]
    public long Discriminator { get; set; }

    [JsonProperty("avatar")]
    public string? Avatar { get; set; }

    [JsonProperty("verified")]
    public bool Verified { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("flags")]
    public long Flags { get; set; }

    [JsonProperty("banner")]
    public string? Banner { get; set; }

    [JsonProperty("accent_color")]
    public long AccentColor { get; set; }

    [JsonProperty("premium_type")]
    public long PremiumType { get; set; }

    [JsonProperty("public_flags")]
    public long PublicFlags { get; set; }

    /// <summary>
    /// This is built only when Avatar has non-whitespace text, and otherwise it is an empty string.
    /// For example, Id "42" and Avatar "abc" give the path avatars/42/abc.png on the Discord CDN
    /// with size=60.
    /// </summary>
    public string DiscordAvatarUrl =>
        !string.IsNullOrWhiteSpace(Avatar) ? $"https://cdn.discordapp.com/avatars/{Id}/{Avatar}.png?size=60" : string.Empty;
}

[DataContract]
public class GetDiscordAccessTokenResponse : IResponse
{
    [DataMember]
    public string BearerToken { get; set; }
    [DataMember]
    public DiscordUser DiscordUser { get; set; }

    /// <summary>
    /// Error and Expires are nullable, so a failed exchange can return an error text without an
    /// expiry.
    /// </summary>
    [DataMember]
    public string? Error { get; set; }

    [DataMember]
    public long? Expires { get; set; }

    [DataMember]
    public string RefreshToken { get; set; }

    [DataMember]
    public bool Success { get; set; }
}

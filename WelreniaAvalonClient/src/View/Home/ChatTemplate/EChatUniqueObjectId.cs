namespace Welrenia.Avalon.Client.View.Home.ChatTemplate;

/// <summary>
/// Kinds of clickable object a chat message can carry, sent as UniqueChatObjectItemModel.Id.
/// </summary>
public enum EChatUniqueObjectId
{
    LobbyKey
}

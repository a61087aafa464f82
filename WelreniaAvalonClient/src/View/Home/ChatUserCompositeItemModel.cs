namespace Welrenia.Avalon.Client.View.Home;

/// <summary>
/// One entry of a chat channel's user list: the user and whether the user moderates the channel.
/// </summary>
public class ChatUserCompositeItemModel
{
    public UserItemModel User { get; set; }

    public bool IsModerator { get; set; }
}

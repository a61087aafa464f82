/*
 * Picks the chat message template from the action carried by a chat message, so invite, profile,
 * scoreboard, link, draft and replay messages each render with their own template set from XAML.
 */
using Welrenia.Avalon.Client.View.Home;

namespace Welrenia.Avalon.Client.View.Chat
{
    using Welrenia.Avalon.Communication.DataObject.SignalR;
    using System.Windows;
    using System.Windows.Controls;

    public class UserMessageDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate DraftSuggestTemplate { get; set; }
        public DataTemplate LobbyInviteTemplate { get; set; }
        public DataTemplate OpenLinkTemplate { get; set; }
        public DataTemplate OpenProfileTemplate { get; set; }
        public DataTemplate OpenScoreboardTemplate { get; set; }

        /// <summary>
        /// Only a ChatMessageItemModel whose UniqueChatObject is a ChatMessageObject gets an
        /// action-specific template; any other item, or a message holding another object type,
        /// falls through to DefaultTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ChatMessageItemModel chatMessageItemModel)
            {
                if (chatMessageItemModel.UniqueChatObject is ChatMessageObject obj)
                {
                    switch (obj.Action)
                    {
                        case EChatMessageAction.LobbyInvite:
                            return LobbyInviteTemplate;
                        case EChatMessageAction.OpenProfile:
                            return OpenProfileTemplate;
                        case EChatMessageAction.OpenScoreboard:
                            return OpenScoreboardTemplate;
                        case EChatMessageAction.OpenLink:
                            return OpenLinkTemplate;
                        case EChatMessageAction.DraftSuggestPick:
                            return DraftSuggestTemplate;
                        case EChatMessageAction.ReplaySuggest:
                            return ReplaySuggestTemplate;
                        // Any action without its own case here renders with DefaultTemplate.
                        default:
                            return DefaultTemplate;
                    }
                }
            }

            return this.DefaultTemplate;
        }

        /// <summary>
        /// Set from XAML like the other template properties and returned for ReplaySuggest
        /// messages.
        /// </summary>
        public DataTemplate ReplaySuggestTemplate { get; set; }
    }
}

/*
 * Settings object holding one flag, sent by UpdateUserSettings and returned by GetUserSettings.
 */
using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.Web;

namespace RalvoZa.Controllers.Game.Game
{
    public class UserSettings : IAvalonUserSettings
    {
        public bool IsOnlyAcceptInviteFromFriend { get; set; }
    }
}

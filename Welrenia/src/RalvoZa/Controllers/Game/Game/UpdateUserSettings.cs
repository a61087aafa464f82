/*
 * Request for /user/UpdateUserSettings, the only route in these files declared with POST, carrying
 * a whole UserSettings object.
 */
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/UpdateUserSettings", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.POST)]
    public class UpdateUserSettings : IReturn<UpdateUserSettingsResponse>
    {
        /// <summary>
        /// Same UserSettings class that GetUserSettingsResponse returns.
        /// </summary>
        [DataMember]
        public UserSettings UserSettings { get; set; }
    }
}

/*
 * Reply to GetUserSettings holding the settings object and a success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class GetUserSettingsResponse : IResponse, IHasSuccess
    {
        /// <summary>
        /// Resolves to the UserSettings class of this namespace, since types in the enclosing
        /// namespace win over imported ones; null unless set.
        /// </summary>
        [DataMember]
        public UserSettings UserSettings { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}

/*
 * Request to join an observed game by arena instance, with two flags about which character to use.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest
{

    [DataContract]
    [ApiRoute("/observe/JoinObserverGame", ERouteVerb.GET)]
    public class JoinObserverGame : IReturn<JoinObserverGameResponse>
    {
        /// <summary>
        /// This field is an int, while ObserverGame.ArenaInstanceId is a ushort, so any id from
        /// that list (0 to 65535) fits.
        /// </summary>
        [DataMember]
        public int ArenaInstanceId { get; set; }

        [DataMember]
        public bool UseCurrentCharacter { get; set; }

        [DataMember]
        public bool UseLastLoginCharacter { get; set; }
    }

}

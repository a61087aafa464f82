/*
 * Request for GET /user/GetUserSettings with no members; the settings come back in
 * GetUserSettingsResponse, and UpdateUserSettings sends them.
 */
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/GetUserSettings", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class GetUserSettings : IReturn<GetUserSettingsResponse>
    {
    }
}

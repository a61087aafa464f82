/*
 * Request for GET /user/ListAvalonBanUsers with no filter members; the reply lists banned user
 * Guids.
 */
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    [ApiRoute("/user/ListAvalonBanUsers", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class ListAvalonBanUsers : IReturn<ListAvalonBanUsersResponse>
    {

    }
}

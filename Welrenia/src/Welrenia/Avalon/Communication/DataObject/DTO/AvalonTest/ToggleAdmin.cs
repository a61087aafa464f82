/*
 * A request with no members and its reply, neither marked DataContract. The reply has a Success
 * property but declares only IResponse.
 */
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest
{
    [ApiRoute("/avalon/ToggleAdmin", ERouteVerb.GET)]
    public class ToggleAdmin : IReturn<ToggleAdminResponse>
    {
    }

    public class ToggleAdminResponse : IResponse
    {
        public bool Success { get; set; }
    }
}

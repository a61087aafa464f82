/*
 * Request for GET /gameaccount/AddIntegration with no members, paired with the empty
 * AddIntegrationResponse.
 */
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.GameAccount.DTO
{
    [DataContract]
    [ApiRoute("/gameaccount/AddIntegration", ERouteVerb.GET)]
    public class AddIntegration : IReturn<AddIntegrationResponse>
    {
    }
}

/*
 * Request message for the GET route /gameaccount/DisconnectIntegration, answered with a
 * DisconnectIntegrationResponse.
 */
using System.Runtime.Serialization;

using Welrenia.Avalon.Communication.Annotations;

using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Account
{
    /// <summary>
    /// It has no members, so the request carries no data and the route alone selects the action.
    /// </summary>
    [DataContract]
    [ApiRoute("/gameaccount/DisconnectIntegration", Welrenia.Avalon.Communication.DataObject.DTO.Account.ERouteVerb.GET)]
    public class DisconnectIntegration : IReturn<DisconnectIntegrationResponse>
    {
    }
}

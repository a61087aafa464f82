/*
 * Undoes a view subscription: the request takes the same EViewSubscription value as SubscribeView,
 * and the response carries only Success, without IHasSuccess.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Group
{

    [DataContract]
    [ApiRoute("/view/UnsubscribeView", ERouteVerb.GET)]
    public class UnsubscribeView : IReturn<UnsubscribeViewResponse>
    {
        [DataMember]
        public EViewSubscription Subscription { get; set; }
    }

    [DataContract]

    public class UnsubscribeViewResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

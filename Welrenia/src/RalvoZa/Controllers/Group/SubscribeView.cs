/*
 * Subscribes to a view chosen by an EViewSubscription value; UnsubscribeView takes the same enum,
 * so the two calls form a matching pair. The response carries only Success.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/view/SubscribeView", ERouteVerb.GET)]
    public class SubscribeView : IReturn<SubscribeViewResponse>
    {
        [DataMember]
        public EViewSubscription Subscription { get; set; }
    }

    [DataContract]

    public class SubscribeViewResponse : IResponse
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

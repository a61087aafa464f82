/*
 * Sends one IsEnabled flag over GET on /group/SetLookingForGroup; the response implements
 * IHasSuccess and holds nothing but Success.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [DataContract]
    [ApiRoute("/group/SetLookingForGroup", ERouteVerb.GET)]
    public class SetLookingForGroup : IReturn<SetLookingForGroupResponse>
    {
        [DataMember]
        public bool IsEnabled { get; set; }
    }

    [DataContract]
    public class SetLookingForGroupResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

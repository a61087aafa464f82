/*
 * Writes the server feature value back with a GET under /admin carrying one EAvalonFeature, the
 * same type GetServerFeatures returns, and is answered by an IHasSuccess response.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [ApiRoute("/admin/UpdateServerFeatures", ERouteVerb.GET)]
    [DataContract]
    public class UpdateServerFeatures : IReturn<UpdateServerFeaturesResponse>
    {
        [DataMember]
        public EAvalonFeature Features { get; set; }
    }

    [DataContract]
    public class UpdateServerFeaturesResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
}

/*
 * Reads server features with an empty GET request under /admin; the response returns one
 * EAvalonFeature value named Features and a success flag. UpdateServerFeatures sends the same type
 * back.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [ApiRoute("/admin/GetServerFeatures", ERouteVerb.GET)]
    [DataContract]
    public class GetServerFeatures : IReturn<GetServerFeaturesResponse>
    {
    }

    [DataContract]
    public class GetServerFeaturesResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public EAvalonFeature Features { get; set; }
    }
}

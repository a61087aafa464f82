/*
 * Contracts for fetching a profile and its history over GET; all four request and reply types are
 * empty, so each call is identified by its route alone.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Profile
{
    [DataContract]
    [ApiRoute("/profile/GetProfile", ERouteVerb.GET)]
    public class GetProfile : IReturn<GetProfileResponse>
    {
    }

    [DataContract]
    public class GetProfileResponse : IResponse
    {
    }

    [DataContract]
    [ApiRoute("/profile/GetProfileHistory", ERouteVerb.GET)]
    public class GetProfileHistory : IReturn<GetProfileHistoryResponse>
    {
    }

    [DataContract]
    public class GetProfileHistoryResponse : IResponse
    {
    }
}

/*
 * Request for GET /avalonweb/GetPlayerOverview, filtered by search range, with paging and optional
 * group size filters.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute("/avalonweb/GetPlayerOverview", ERouteVerb.GET)]
public class GetPlayerOverview : IReturn<GetPlayerOverviewResponse>
{
    [DataMember]
    public ESearchRangeType SearchRange { get; set; }
    
    /// <summary>
    /// Defaults to -1 when the caller does not set it.
    /// </summary>
    [DataMember]
    public int Pagination { get; set; } = -1;
    
    [DataMember]
    public int? GroupSize { get; set; }

    [DataMember]
    public ENumberMatchType? GroupSizeType { get; set; }
    
    /// <summary>
    /// Gives all four fields on one line; unset nullable filters interpolate as empty text.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(GetPlayerOverview)} " +
               $"{nameof(SearchRange)}: {SearchRange}, " +
               $"{nameof(Pagination)}: {Pagination}, " +
               $"{nameof(GroupSizeType)}: {GroupSizeType}, " +
               $"{nameof(GroupSize)}: {GroupSize}";
    }
}

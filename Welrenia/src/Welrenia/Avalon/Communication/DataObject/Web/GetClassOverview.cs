/*
 * Request for GET /avalonweb/GetClassOverview, filtered by search range and optionally by group
 * size and how that size is matched.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute("/avalonweb/GetClassOverview", ERouteVerb.GET)]
public class GetClassOverview : IReturn<GetClassOverviewResponse>
{
    [DataMember]
    public int? GroupSize { get; set; }
    
    [DataMember]
    public ENumberMatchType? GroupSizeType { get; set; }
    
    [DataMember]
    public ESearchRangeType SearchRange { get; set; }
    
    /// <summary>
    /// Unset nullable fields interpolate as empty text, so a missing GroupSize renders as
    /// "GroupSize: ,".
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(GetClassOverview)} " +
               $"{nameof(GroupSize)}: {GroupSize}, " +
               $"{nameof(GroupSizeType)}: {GroupSizeType}, " +
               $"{nameof(SearchRange)}: {SearchRange}";
    }
}

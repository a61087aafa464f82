/*
 * Request for GET /avalonweb/GetPlayerClassOverview for one class id. It is filtered by search
 * range and optionally by group size and its match type.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute("/avalonweb/GetPlayerClassOverview", ERouteVerb.GET)]
public class GetPlayerClassOverview : IReturn<GetPlayerClassOverviewResponse>
{
    [DataMember]
    public int Class { get; set; }
    
    [DataMember]
    public ESearchRangeType SearchRange { get; set; }

    [DataMember]
    public int? GroupSize { get; set; }

    [DataMember]
    public ENumberMatchType? GroupSizeType { get; set; }
    
    /// <summary>
    /// Lists the fields in a different order from their declaration; a null GroupSize interpolates
    /// as empty text, so the output ends with "GroupSize: ".
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(GetPlayerClassOverview)} " +
                                $"{nameof(Class)}: {Class}, " +
                                $"{nameof(SearchRange)}: {SearchRange}, " +
                                $"{nameof(GroupSizeType)}: {GroupSizeType}, " +
                                $"{nameof(GroupSize)}: {GroupSize}";
    }
}

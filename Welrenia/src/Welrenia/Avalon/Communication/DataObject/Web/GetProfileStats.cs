/*
 * Request for profile stats by arena nickname, sent as a GET. A null nickname gives an empty query
 * string after the route's question mark.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/GetProfileStats", ERouteVerb.GET )]
public class GetProfileStats : IReturn<GetProfileStatsResponse>
{
	[DataMember]
	public string ArenaNickname { get; set; }
}

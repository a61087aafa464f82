/*
 * Request for peer figures by arena nickname with an optional match search depth. Null values are
 * skipped when the GET query string is built.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/GetPeerInfomration", ERouteVerb.GET )]
public class GetPeerInfomration : IReturn<GetPeerInfomrationResponse>
{
	[DataMember]
	public string ArenaNickname { get; set; }
	[DataMember]
	public int? MatchSearchDepth { get; set; }

	/// <summary>
	/// Prints the type name, nickname and depth separated by commas. A null depth leaves nothing
	/// after its colon.
	/// </summary>
	public override string ToString()
	{
		return $"{nameof( GetPeerInfomration )} " +
		       $"{nameof( ArenaNickname )}: {ArenaNickname}, " +
		       $"{nameof( MatchSearchDepth )}: {MatchSearchDepth}";
	}
}

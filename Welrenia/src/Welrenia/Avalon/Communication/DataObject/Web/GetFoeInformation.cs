/*
 * Request for foe figures by arena nickname with an optional match search depth. A null nickname
 * or depth is left out of the GET query string.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/GetFoeInformation", ERouteVerb.GET )]
public class GetFoeInformation : IReturn<GetFoeInformationResponse>
{
	[DataMember]
	public string ArenaNickname { get; set; }
	[DataMember]
	public int? MatchSearchDepth { get; set; }

	/// <summary>
	/// A null MatchSearchDepth prints as nothing after its colon, e.g. GetFoeInformation
	/// ArenaNickname: x, MatchSearchDepth: .
	/// </summary>
	public override string ToString()
	{
		return $"{nameof( GetFoeInformation )} " +
		       $"{nameof( ArenaNickname )}: {ArenaNickname}, " +
		       $"{nameof( MatchSearchDepth )}: {MatchSearchDepth}";
	}
}

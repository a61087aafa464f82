/*
 * Request for ban data on one class. Search depth defaults to 100 and scoreboard count to 5, and
 * as a GET all three ints go into the query string.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/GetBanInformation", ERouteVerb.GET )]
public class GetBanInformation : IReturn<GetBanInformationResponse>
{
	[DataMember]
	public int BanSearchDepth { get; set; } = 100;
	[DataMember]
	public int ClassId { get; set; }
	[DataMember]
	public int ScoreboardCount { get; set; } = 5;

	/// <summary>
	/// A fresh instance prints as GetBanInformation BanSearchDepth: 100, ClassId: 0,
	/// ScoreboardCount: 5.
	/// </summary>
	public override string ToString()
	{
		return $"{nameof( GetBanInformation )} " +
		       $"{nameof( BanSearchDepth )}: {BanSearchDepth}, " +
		       $"{nameof( ClassId )}: {ClassId}, " +
		       $"{nameof( ScoreboardCount )}: {ScoreboardCount}";
	}
}

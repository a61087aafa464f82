/*
 * Request to comment on a match with a rating and text. As a GET, all three values travel in the
 * query string, and a null Description is dropped there.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/CreateComment", ERouteVerb.GET )]
public class CreateComment : IReturn<CreateCommentResponse>
{
	#region Properties

	#region Interface Properties

	[DataMember]
	public int MatchId { get; set; }

	[DataMember]
	public int Rating { get; set; }

	[DataMember]
	public string Description { get; set; }

	#endregion

	#endregion
}

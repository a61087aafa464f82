/*
 * Request for class information by arena nickname, optionally narrowed by class id and result
 * limit. Any of these left null is omitted from the GET query string.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/GetClassInformation", ERouteVerb.GET )]
public class GetClassInformation : IReturn<GetClassInformationResponse>
{
	[DataMember]
	public string ArenaNickname { get; set; }
	[DataMember]
	public int?   ClassId       { get; set; }
	[DataMember]
	public int?   ResultLimit   { get; set; }

	/// <summary>
	/// A null ClassId or ResultLimit prints as nothing after its colon.
	/// </summary>
	public override string ToString()
	{
		return $"{nameof( GetClassInformation )} " +
		       $"{nameof( ArenaNickname )}: {ArenaNickname} " +
		       $"{nameof( ClassId )}: {ClassId} " +
		       $"{nameof( ResultLimit )}: {ResultLimit}";
	}
}

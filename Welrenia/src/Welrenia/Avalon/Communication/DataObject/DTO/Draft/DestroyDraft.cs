/*
 * Request to destroy one draft, identified only by its Guid and sent with GET. Its response type
 * is declared elsewhere.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/DestroyDraft", ERouteVerb.GET)]
public class DestroyDraft : IReturn<DestroyDraftResponse>
{
	[DataMember]
	public Guid DraftId { get; set; }
}

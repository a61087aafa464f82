/*
 * GET request that asks the server to form groups for the draft with the given Guid. The reply
 * reports only whether this succeeded.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/FormDraftGroups", ERouteVerb.GET)]
public class FormDraftGroups : IReturn<FormDraftGroupsResponse>
{
	[DataMember]
	public Guid DraftId { get; set; }
}

[DataContract]
public class FormDraftGroupsResponse : IResponse, IHasSuccess
{
	[DataMember]
	public bool Success { get; set; }
}

/*
 * Request to demote a captain within a draft. Both the captain and the draft are named by Guid.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Draft;

[DataContract]
[ApiRoute("/draft/DemoteCaptain", ERouteVerb.GET)]
public class DemoteCaptain : IReturn<DemoteCaptainResponse>
{
    [DataMember]
    public Guid CaptainId { get; set; }
    [DataMember]
    public Guid DraftId { get; set; }
}

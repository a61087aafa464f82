/*
 * Request for the accounts linked to a user, identified by the UserId Guid.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;

[DataContract]
[ApiRoute("/gameaccount/ListAccounts", ERouteVerb.GET)]
public class ListLinkedAccounts : IReturn<ListLinkedAccountsResponse>
{
    /// <summary>
    /// Gives "ListLinkedAccounts UserId: " followed by the Guid in its default format. The labels
    /// come from nameof, so a rename keeps them in step.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(ListLinkedAccounts)} {nameof(UserId)}: {UserId}";
    }

    [DataMember]
  public Guid UserId { get; set; }
}

/*
 * Reply to DeleteAvalonAccounts, reporting the outcome through a single Success flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class DeleteAvalonAccountsResponse : IResponse, IHasSuccess
{
    [DataMember]
    public bool Success { get; set; }
}

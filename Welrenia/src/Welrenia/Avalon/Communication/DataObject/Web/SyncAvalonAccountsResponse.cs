/*
 * Reply to SyncAvalonAccounts, carrying a Success flag and an Error string.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class SyncAvalonAccountsResponse : IResponse, IHasSuccess
{
    [DataMember]
    public string Error { get; set; }
    
    [DataMember]
    public bool Success { get; set; }
}

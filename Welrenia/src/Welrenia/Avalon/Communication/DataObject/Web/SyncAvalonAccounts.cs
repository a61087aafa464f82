using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute("/avalonweb/SyncAvalonAccounts", ERouteVerb.POST)]
public class SyncAvalonAccounts : IReturn<SyncAvalonAccountsResponse>
{
    /// <summary>
    /// Required - Matches api password
    /// </summary>
    [DataMember]
    public string DbPassword { get; set; }
    
    /// <summary>
    /// Accounts to store; combined with DeleteMissing it can remove every account left out of this
    /// list.
    /// </summary>
    [DataMember]
    public List<AvalonDaocAccount> DefaultAccounts { get; set; }
    
    /// <summary>
    /// if true, any accounts not included in the sync list will be deleted. 
    /// </summary>
    [DataMember]
    public bool DeleteMissing { get; set; }
}

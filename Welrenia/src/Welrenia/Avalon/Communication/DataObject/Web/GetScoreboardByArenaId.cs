/*
 * Request with no properties. As a GET it yields an empty query string, so the call targets its
 * route followed by a bare question mark.
 */
#region

using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
[ApiRoute( "/avalonweb/GetScoreboardByArenaId", ERouteVerb.GET )]
public class GetScoreboardByArenaId : IReturn<GetScoreboardByArenaIdResponse> { }

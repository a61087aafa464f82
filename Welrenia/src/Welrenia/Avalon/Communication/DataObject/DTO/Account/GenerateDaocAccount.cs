/*
 * Request with no data members for the /gameaccount/generate GET route. IReturn names
 * GenerateDaocAccountResponse as its reply type.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;

[ApiRoute("/gameaccount/generate", ERouteVerb.GET)]
[DataContract]
public class GenerateDaocAccount : IReturn<GenerateDaocAccountResponse>
{
}

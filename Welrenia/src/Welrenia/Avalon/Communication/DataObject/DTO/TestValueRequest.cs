/*
 * Request for GET /test/gettest that sends a single Guid and is typed to return TestValueResponse.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO;

[ApiRoute("/test/gettest", ERouteVerb.GET)]
[DataContract]
public class TestValueRequest : IReturn<TestValueResponse>
{
    [DataMember]
    public Guid Id { get; set; }
}

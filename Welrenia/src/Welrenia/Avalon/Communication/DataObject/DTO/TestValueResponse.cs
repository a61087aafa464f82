/*
 * Reply to TestValueRequest, carrying one serialized Message string back to the caller.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO;

[DataContract]
public class TestValueResponse : IResponse
{
    [DataMember]
    public string Message { get; set; }
}

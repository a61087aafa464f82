/*
 * Reply to GetUsers holding a list of AvalonApiUser records and no success flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;


namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
[DataContract]
public class GetUsersResponse : IResponse
{

  [DataMember]
  public List<AvalonApiUser> Users { get; set; }
}

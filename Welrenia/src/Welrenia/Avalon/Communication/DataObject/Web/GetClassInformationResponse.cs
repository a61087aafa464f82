/*
 * Reply for class information, bundling role information and arena play information with a Success
 * flag.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetClassInformationResponse : IResponse, IHasSuccess
{
    [DataMember] public ClassRoleInformation RoleInformation { get; set; }

    [DataMember] public ArenaPlayedInformation ArenaPlayedInformation { get; set; }

    [DataMember] public bool Success { get; set; }
}

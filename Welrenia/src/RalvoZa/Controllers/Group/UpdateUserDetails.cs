/*
 * Posts edited details for one user id, including name, description, arena nickname, management
 * flag and profile image, and gets back a success flag.
 */
using System;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [ApiRoute("/admin/UpdateUserDetails", ERouteVerb.POST)]
    [DataContract]
    public class UpdateUserDetails : IReturn<UpdateUserDetailsResponse>, IAvalonUserEditable
    {
        /// <summary>
        /// Image data has two separate members: raw bytes here and the ProfileImage string below.
        /// </summary>
        [DataMember]
        public byte[] ImageBytes { get; set; }
        
        [DataMember]
        public bool IsManagement { get; set; }
        
        [DataMember]
        public Guid UserId { get; set; }
        
        [DataMember]
        public string Description { get; set; }
        
        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public string ProfileImage { get; set; }
        
        [DataMember]
        public string ArenaNickname { get; set; }
    }

    /// <summary>
    /// Has no DataContract or DataMember marks, unlike its request.
    /// </summary>
    public class UpdateUserDetailsResponse : IResponse, IHasSuccess
    {
        public bool Success { get; set; }
    }
}

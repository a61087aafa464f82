/*
 * Groups the admin calls for server properties and user deletion. ServerPropertyItem is the shared
 * row type: the read call returns a list of them, and the update call posts a list back with
 * SaveDb as a separate flag. User deletion is a GET that takes a single user id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
    [ApiRoute("/admin/GetServerProperties", ERouteVerb.GET)]
    [DataContract]
    public class GetServerProperties : IReturn<GetServerPropertiesResponse>
    {
    }
    
    /// <summary>
    /// Every member is a string or a bool. Value stays text even when IsBoolean is set, and
    /// IsPassword is a separate flag beside it. The class carries no DataContract attributes.
    /// </summary>
    public class ServerPropertyItem : IServerPropertyItem
    {
        public string Default { get; set; }
        public string Description { get; set; }
        public string Key { get; set; }

        public string Value { get; set; }
        
        public bool IsPassword { get; set; }
        
        public bool IsBoolean { get; set; }
        
        public string Category { get; set; }
    }

    /// <summary>
    /// Uses POST, unlike the two GET routes in this file.
    /// </summary>
    [ApiRoute("/admin/UpdateServerProperties", ERouteVerb.POST)]
    [DataContract]
    public class UpdateServerProperties : IReturn<UpdateServerPropertiesResponse>
    {
        [DataMember]
        public List<ServerPropertyItem> ServerPropertyItems { get; set; }
        
        [DataMember]
        public bool SaveDb { get; set; }
    }

    [DataContract]
    public class UpdateServerPropertiesResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }

    [ApiRoute("/admin/DeleteAvalonUser", ERouteVerb.GET)]
    [DataContract]
    public class DeleteAvalonUser : IReturn<DeleteAvalonUserResponse>
    {
        [DataMember]
        public Guid UserId { get; set; }
    }

    [DataContract]

    public class DeleteAvalonUserResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public bool Success { get; set; }
    }
    
    [DataContract]
    public class GetServerPropertiesResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public List<ServerPropertyItem> ServerPropertyItems { get; set; }
        
        [DataMember]
        public bool Success { get; set; }
    }
}

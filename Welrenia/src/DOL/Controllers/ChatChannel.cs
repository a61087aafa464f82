/*
 * Data-contract shapes for a player group, with its leader, member and pending ids, and for a chat
 * channel, with its name, size, moderators, users and fixed or whisper flags; only members marked
 * DataMember belong to each contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace DOL.Controllers
{
    [DataContract]
    public class ApiAvalonGroup : IAvalonGroupInformation
    {
        [DataMember]
        public int GroupSize { get; set; }
        [DataMember]
        public Guid LeaderId { get; set; }
        [DataMember]
        public List<Guid> PendingIds { get; set; }
        [DataMember]
        public List<Guid> UserIds { get; set; }
        [DataMember]
        public Guid GroupId { get; set; }
    }
    
    [DataContract]
    public class AvalonChatChannel : IAvalonChannelInformation
    {
        /// <summary>
        /// These are static, so neither id is part of a serialized channel; each read parses the
        /// fixed string into a new Guid, and since Guid is a value type the results still compare
        /// equal.
        /// </summary>
        public static Guid AvalonWelreniaChannelId => new Guid("7FF5C26A-6511-48F5-BCD6-3AD2315565E6");
        public static Guid AvalonWelreniaStreamChannelId => new Guid("868A264C-707C-4AF8-B404-4EE374040BD4");
        
        
        [DataMember]
        public Guid ChannelId { get; set; }
        [DataMember]
        public string ChannelName { get; set; }
        [DataMember]
        public int ChannelSize { get; set; }
        [DataMember]
        public List<Guid> ModeratorsIds { get; set; }
        [DataMember]
        public List<Guid> UserIds { get; set; }
        [DataMember]
        public bool IsFixedChannel { get; set; }
        [DataMember]
        public bool IsWhisperChannel { get; set; }
    }
}

/*
 * Event payload suggesting an AvalonCharacter for selection, tagged with the id of the requesting
 * user.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class SelectedCharacterChangeRequest : IEventResponse
{
    [DataMember]
    public Guid RequestUserId { get; set; }
    
    [DataMember]
    public Interfaces.AvalonCharacter SuggestedCharacter { get; set; }
}

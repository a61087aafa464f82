/*
 * POST request carrying a whole Lobby, settings included, typed to expect an
 * UpdateLobbySettingsResponse reply.
 */
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using System.Runtime.Serialization;

namespace RalvoZa.Controllers.Lobby.Lobby;

[DataContract]
[ApiRoute("/lobby/UpdateLobbySettings", ERouteVerb.POST)]
public class UpdateLobbySettings : IReturn<UpdateLobbySettingsResponse>
{
    [DataMember]
    public Lobby Lobby { get; set; }
}

/*
 * Empty reply to GetLobbyStatus; it carries no status fields.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Lobby.Lobby
{
    [DataContract]
    public class GetLobbyStatusResponse : IResponse
    {

    }
}

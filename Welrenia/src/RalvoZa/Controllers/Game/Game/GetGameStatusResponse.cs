/*
 * Empty reply to GetGameStatus; it carries no status fields at all.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Game.Game
{
    [DataContract]
    public class GetGameStatusResponse : IResponse
    {
    }
}

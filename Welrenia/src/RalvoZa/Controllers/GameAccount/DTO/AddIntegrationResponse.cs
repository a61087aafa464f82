/*
 * Empty reply to AddIntegration; it returns no data.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.GameAccount.DTO
{
    [DataContract]
    public class AddIntegrationResponse : IResponse
    {
    }
}

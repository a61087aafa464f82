/*
 * Empty reply to DisconnectIntegration; its arrival is all the caller receives.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Account
{
    [DataContract]
    public class DisconnectIntegrationResponse : IResponse
    {
    }
}

/*
 * Empty reply type for GenerateDaocAccount; it carries no data members.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;
[DataContract]
public class GenerateDaocAccountResponse : IResponse
{
}

/*
 * Reply to AcceptArenaReady exposing one success flag, also through IHasSuccess.
 */
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace RalvoZa.Controllers.Group
{
	[DataContract]
	public class AcceptArenaReadyResponse : IResponse, IHasSuccess
	{
		[DataMember]
		public bool Success { get; set; }
	}
}

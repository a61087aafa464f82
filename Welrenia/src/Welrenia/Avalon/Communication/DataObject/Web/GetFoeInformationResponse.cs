/*
 * Reply listing win and loss counts per opponent, plus Success. FoeData stays null until assigned.
 */
#region

using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

#endregion

namespace Welrenia.Avalon.Communication.DataObject.Web;

[DataContract]
public class GetFoeInformationResponse : IResponse, IHasSuccess
{
	[DataMember]
	public List<FoeData> FoeData { get; set; }
	[DataMember]
	public bool Success { get; set; }
}

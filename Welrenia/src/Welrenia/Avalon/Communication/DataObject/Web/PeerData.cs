/*
 * Win and loss counts for one named player, used as the elements of
 * GetPeerInfomrationResponse.PeerData.
 */
namespace Welrenia.Avalon.Communication.DataObject.Web;

#region Classes

public class PeerData
	{
		#region Properties

		#region Interface Properties

		public int    Losses { get; set; }

		public string Name   { get; set; }
		public int    Wins   { get; set; }

		#endregion

		#endregion
	}

	#endregion

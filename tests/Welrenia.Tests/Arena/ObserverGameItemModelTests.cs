using ServiceStack;
using Welrenia.Avalon.Client.View.Observe;
using Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest;
using Xunit;

namespace Welrenia.Tests.Arena;

/// <summary>
/// The observer list is filled with ConvertTo from the server's ObserverGame entries; the joined
/// entry's ArenaInstanceId is what JoinObserverGame sends.
/// </summary>
public class ObserverGameItemModelTests
{
    [Fact]
    public void ConvertTo_CarriesTheObservableMatch()
    {
        var arenaId = Guid.NewGuid();
        var red = Guid.NewGuid();
        var game = new ObserverGame
        {
            GameTitle = "Red vs Blue", ArenaInstanceId = 412, RegionName = "Arena 2", ArenaId = arenaId,
            PrimaryTeamUsers = new List<Guid> { red }
        };

        var item = game.ConvertTo<ObserverGameItemModel>();

        IObserverGame listed = item;
        Assert.Equal("Red vs Blue", listed.GameTitle);
        Assert.Equal((ushort)412, listed.ArenaInstanceId);
        Assert.Equal("Arena 2", listed.RegionName);
        Assert.Equal(arenaId, listed.ArenaId);
        Assert.Equal(new[] { red }, listed.PrimaryTeamUsers);
        Assert.Empty(listed.SecondaryTeamUsers);
    }
}

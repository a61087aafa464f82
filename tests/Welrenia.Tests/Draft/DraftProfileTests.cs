using System.Globalization;
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Client.View;
using Welrenia.Avalon.Client.View.Draft;
using Welrenia.Avalon.Communication.DataObject.Web;
using Xunit;

namespace Welrenia.Tests.Draft;

public class DraftProfileTests
{
    // The ban list groups each class under its realm; Other has none.
    [Fact]
    public void BanListClassesGroupUnderTheirRealm()
    {
        Assert.Equal(ERealm.Hibernia, new ClassCompositeItemModel { Class = EAvalonValidClassBans.Bard }.Realm);
        Assert.Equal(ERealm.Albion, new ClassCompositeItemModel { Class = EAvalonValidClassBans.Heretic }.Realm);
        Assert.Equal(ERealm.None, new ClassCompositeItemModel { Class = EAvalonValidClassBans.Other }.Realm);
    }

    // A drafted player's total win rate is wins over games.
    [Fact]
    public void DraftPlayerWinRateIsWinsOverGames()
    {
        var player = new DraftPlayerCompositeItemModel
        {
            ArenaPlayed = new ArenaPlayedInformation { TotalWins = 3, TotalGames = 4 }
        };

        Assert.Equal(0.75.ToString("P", CultureInfo.CurrentCulture), player.TotalWinPercentage);
        Assert.Equal("", new DraftPlayerCompositeItemModel().TotalWinPercentage);
    }

    // A class's win-rate figure, and the three Mauler ids shown under one name.
    [Fact]
    public void ClassWinRateFigureAndMaulerName()
    {
        var model = new ArenaClassInformationItemModel { ClassId = (int)ECharacterClass.MaulerAlb, Wins = 3, Losses = 1, TotalGames = 4 };

        Assert.Equal(75d, model.WinPercentage);
        Assert.Equal("Mauler", model.ClassString);
        Assert.Equal(0d, new ArenaClassInformationItemModel { Wins = 0, TotalGames = 0 }.WinPercentage);
    }

    // Captain statistics give the set and game win rates.
    [Fact]
    public void CaptainWinRates()
    {
        var captain = new AvalonCaptainItemModel { SetVictorys = 3, SetLosses = 1, Wins = 1, Losses = 3 };

        Assert.Equal(75d, captain.CaptainWinRate);
        Assert.Equal(25d, captain.GameWinRate);
    }
}

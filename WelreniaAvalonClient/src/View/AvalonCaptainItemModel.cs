/*
 * Adds set and game win percentages to AvalonCaptain as wins over wins plus losses, times 100;
 * with no results either one gives NaN.
 */
using DOL.Controllers;

namespace Welrenia.Avalon.Client.View;

public class AvalonCaptainItemModel : AvalonCaptain
{
    public double CaptainWinRate
    {
        get
        {
            return (double) SetVictorys / (SetVictorys + SetLosses) * 100.0;
        }
    }

    public double GameWinRate
    {
        get { 
            return (double) Wins/ (Wins + Losses) * 100.0;
        }
    }
}

/*
 * Picks the template for the draft's current step. It accepts the whole draft view model, a draft
 * status, a pick or a bare turn type, and unwraps each to the turn type. The turn type is then
 * mapped to one of six template properties, and any property left unset yields null.
 */
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class DraftTurnTypeDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BanTemplate { get; set; }
        public DataTemplate CaptainTemplate { get; set; }
        public DataTemplate CoinTemplate { get; set; }
        public DataTemplate DraftCompleteTemplate { get; set; }
        public DataTemplate PlayerPickTemplate { get; set; }
        public DataTemplate RealmTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Unwraps step by step, so the later checks see a status and then a turn type.
            if (item is DraftViewModel draftViewModel) item = draftViewModel.CurrentStatus;

            if (item is DraftStatus draftStatus)
            {
                // If there is no current pick, item becomes null and falls through to the base
                // selector.
                item = draftStatus?.CurrentPick?.TurnType;

                // A finished draft shows the completion template whatever the current pick says.
                if (draftStatus.IsDraftComplete)
                {
                    return DraftCompleteTemplate;
                }
            }

            if (item is DraftPick draftPick) item = draftPick.TurnType;

            if (item is ETurnType turnType)
            {
                switch (turnType)
                {
                    case ETurnType.Coin:
                        return CoinTemplate;
                    case ETurnType.Ban:
                        return BanTemplate;
                    case ETurnType.Player:
                        return PlayerPickTemplate;
                    case ETurnType.Realm:
                        return RealmTemplate;
                    case ETurnType.CaptainRollcall:
                        return CaptainTemplate;
                }
            }

            // Reached for unmatched turn types, null and unrelated items; the base
            // DataTemplateSelector returns null.
            return base.SelectTemplate(item, container);
        }
    }
}

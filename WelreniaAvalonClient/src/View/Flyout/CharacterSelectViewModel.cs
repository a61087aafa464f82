/*
 * Handles the character-select flyout's favorite and sorting toggles. Favorite state is kept in
 * two places that the toggle updates together: the IsFavorite flag on each character item and the
 * Favorites name list in the shared runtime settings from ConfigManager. Showing only favorites
 * flips a runtime setting and asks the selected login to refresh its character view. The sorting
 * toggle asks that login to rebuild its character list.
 */
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.ItemModel;
using Welrenia.Avalon.Client.Services;
using Prism.Commands;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

// ReSharper disable ExplicitCallerInfoArgument

namespace Welrenia.Avalon.Client.View.Flyout;

public class CharacterSelectViewModel : INotifyPropertyChanged
{
#region Public Properties

	public GameService GameService { get; }

	/// <summary>
	/// Each read returns whatever the static current instance is at that moment; nothing is cached
	/// here.
	/// </summary>
	public MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;

	public RuntimeSettings RuntimeSettings => ConfigManager.Instance.RuntimeSettings;

#endregion

#region Constructors

	public CharacterSelectViewModel(GameService gameService)
	{
		this.GameService = gameService;
	}

#endregion

	private DelegateCommand<object> _toggleFavoriteCommand;

	private DelegateCommand _toggleOnlyShowFavoritesCommand;

	private DelegateCommand _toggleSortingListCommand;

	public DelegateCommand<object> ToggleFavoriteCommand => this._toggleFavoriteCommand ?? (this._toggleFavoriteCommand = new DelegateCommand<object>(async delegate(object o)
	{
		await this.CmdToggleFavoriteCommand(o);
	}));

	public DelegateCommand ToggleOnlyShowFavoritesCommand => this._toggleOnlyShowFavoritesCommand ?? (this._toggleOnlyShowFavoritesCommand = new DelegateCommand(async delegate
	{
		await this.CmdToggleOnlyShowFavoritesCommand();
	}));

	public DelegateCommand ToggleSortingListCommand => this._toggleSortingListCommand ?? (this._toggleSortingListCommand = new DelegateCommand(async delegate
	{
		await this.CmdToggleSortingListCommand();
	}));

	public event PropertyChangedEventHandler PropertyChanged;

	public async Task CmdToggleOnlyShowFavoritesCommand()
	{
		// The setting is flipped before the refresh so that the refreshed view reads the new
		// value; with no selected login only the setting changes.
		var newVal = !RuntimeSettings.RuntimeCharacterSelectSettings.IsShowingOnlyFavorites;
		RuntimeSettings.RuntimeCharacterSelectSettings.IsShowingOnlyFavorites = newVal;
		GameService?.GameLoginSettings?.SelectedLogin?.RefreshCharacterView();
	}

	public async Task CmdToggleFavoriteCommand(object obj)
	{
		var gameCharacter = obj as CharacterLoginItemModel;

		if (gameCharacter != null)
		{
			// The item's flag is flipped first, and the settings list follows by character name.
			bool fav = !gameCharacter.IsFavorite;

			gameCharacter.IsFavorite = fav;

			var charName = gameCharacter.GameCharacter.Name;

			if (fav)
			{
				this.RuntimeSettings?.RuntimeCharacterSelectSettings?.Favorites?.Add(charName);
			}
			else if (this.RuntimeSettings?.RuntimeCharacterSelectSettings?.Favorites.Contains(charName) ?? false)
			{
				this.RuntimeSettings?.RuntimeCharacterSelectSettings?.Favorites.Remove(charName);
			}
		}
	}

	public async Task CmdToggleSortingListCommand()
	{
		// Sorting is left entirely to the selected login; nothing happens when no login is
		// selected.
		GameService?.GameLoginSettings?.SelectedLogin?.UpdateCharacterList();
	}

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		if (EqualityComparer<T>.Default.Equals(field, value))
			return false;

		field = value;
		this.OnPropertyChanged(propertyName);
		return true;
	}
}

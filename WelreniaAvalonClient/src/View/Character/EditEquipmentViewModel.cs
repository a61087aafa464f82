/*
 * Backs the equipment editing screen: it loads the character's live equipment from the server,
 * lets the user change each slot's model and color, and manages named equipment presets.
 * CmdRefreshEquipmentCommand builds CurrentLoadout from the server and clones it into
 * OriginalLoadout as the baseline, and IsLoadoutChanged compares the two. Static change events
 * raised by item models drive live previews: model changes are submitted at once, while color
 * changes are gathered on a stack and sent by a one-shot timer. Each item's IsChanged flag decides
 * what a submit sends; converting clears the flags, and a failed submit sets them again.
 * OnVisibleLoaded fills the item lookup and builds the color view, which the search filtering and
 * color sorting depend on.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Resource.Database;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject.DTO.Equipment;
using log4net;
using Prism.Commands;
using ServiceStack;

namespace Welrenia.Avalon.Client.View.Character;

public class EditEquipmentViewModel : INotifyPropertyChanged, IDisposable
{
	/// <summary>
	/// Shared palette used by every instance and by the color picker; ids are not contiguous (0 to
	/// 87, then 100 to 143), so code looks colors up by ColorId and never by list position.
	/// </summary>
	public static ObservableCollection<EquipmentColorItemModel> ColorItems = new()
	{
		new(0, "White", 255, 255, 255), new(1, "Old Red", 255, 128, 64), new(2, "Old Green", 128, 255, 128),
		new(3, "Old Blue", 128, 200, 255), new(4, "Old Yellow", 228, 228, 150), new(5, "Old Purple", 255, 170, 255),
		new(6, "Gray", 128, 128, 128), new(7, "Old Turquoise", 128, 255, 255), new(8, "Leather Yellow", 255, 243, 63),
		new(9, "Leather Red", 222, 84, 84), new(10, "Leather Green", 143, 195, 152), new(11, "Leather Orange", 255, 193, 93),
		new(12, "Leather Violet", 152, 109, 144), new(13, "Leather Forest Green", 143, 195, 152),
		new(14, "Leather Blue", 123, 185, 255), new(15, "Leather Purple", 123, 123, 255), new(16, "Bronze", 200, 164, 110),
		new(17, "Iron", 125, 126, 133), new(18, "Steel", 112, 140, 151), new(19, "Alloy", 123, 113, 97),
		new(20, "Fine Alloy", 173, 159, 137), new(21, "Mithril", 164, 207, 184), new(22, "Asterite", 210, 155, 51),
		new(23, "Eog", 156, 193, 127), new(24, "Xenium", 216, 77, 77), new(25, "Vaanum", 213, 211, 159),
		new(26, "Adamantium", 20, 20, 60), new(27, "Red Cloth", 223, 0, 41), new(28, "Orange Cloth", 231, 101, 26),
		new(29, "Yellow-Orange Cloth", 238, 156, 0), new(30, "Yellow Cloth", 249, 244, 0), new(31, "Yellow-Green Cloth", 125, 198, 34),
		new(32, "Green Cloth", 0, 176, 59), new(33, "Blue-Green Cloth", 0, 159, 98), new(34, "Turquoise Cloth", 0, 164, 158),
		new(35, "Light Blue Cloth", 0, 178, 235), new(36, "Blue Cloth", 0, 105, 179), new(37, "Blue-Violet Cloth", 50, 67, 149),
		new(38, "Violet Cloth", 61, 17, 123), new(39, "Bright Violet Cloth", 102, 9, 123), new(40, "Purple Cloth", 146, 0, 123),
		new(41, "Bright Purple Cloth", 226, 0, 127), new(42, "Purple-Red Cloth", 225, 0, 87), new(43, "Black Cloth", 34, 47, 45),
		new(44, "Brown Cloth", 122, 75, 29), new(45, "Blue Metal", 122, 122, 160), new(46, "Green Metal", 83, 129, 83),
		new(47, "Yellow Metal", 152, 141, 102), new(48, "Gold Metal", 147, 122, 36), new(49, "Red Metal", 127, 56, 56),
		new(50, "Purple Metal", 121, 109, 123), new(51, "Blue 1", 60, 120, 210), new(52, "Blue 2", 45, 90, 215), new(53, "Blue 3", 15, 45, 220),
		new(54, "Blue 4", 0, 50, 100), new(55, "Turquoise 1", 90, 200, 180), new(56, "Turquoise 2", 55, 180, 160),
		new(57, "Turquoise 3", 20, 140, 120), new(58, "Teal 1", 50, 130, 145), new(59, "Teal 2", 30, 110, 135), new(60, "Teal 3", 10, 90, 125),
		new(61, "Brown 1", 200, 160, 100), new(62, "Brown 2", 170, 130, 70), new(63, "Brown 3", 125, 85, 25), new(64, "Red 1", 190, 85, 85),
		new(65, "Red 2", 200, 55, 55), new(66, "Red 3", 210, 25, 25), new(67, "Red 4", 140, 10, 10), new(68, "Green 1", 100, 160, 100),
		new(69, "Green 2", 70, 140, 70), new(70, "Green 3", 40, 120, 40), new(71, "Green 4", 0, 150, 75), new(72, "Gray 1", 100, 100, 100),
		new(73, "Gray 2", 65, 65, 65), new(74, "Gray 3", 30, 30, 30), new(75, "Orange 1", 255, 160, 0), new(76, "Orange 2", 240, 120, 15),
		new(77, "Orange 3", 225, 80, 30), new(78, "Purple 1", 160, 100, 190), new(79, "Purple 2", 140, 60, 200),
		new(80, "Purple 3", 120, 20, 210), new(81, "Yellow 1", 180, 180, 90), new(82, "Yellow 2", 195, 195, 60),
		new(83, "Yelow 3", 215, 215, 30), new(84, "violet", 230, 40, 230), new(85, "mauve", 160, 20, 90), new(86, "Blue 4", 25, 25, 150),
		new(87, "Purple 4", 90, 10, 180), new(100, "Ship Red", 203, 91, 91), new(101, "Ship Red 2", 191, 106, 106),
		new(102, "Ship Orange", 204, 161, 82), new(103, "Ship Orange 2", 204, 138, 102), new(104, "Orange 3", 225, 80, 30),
		new(105, "Ship Yellow", 229, 229, 114), new(106, "Ship Lime Green", 211, 255, 128), new(107, "Ship Green", 187, 255, 152),
		new(108, "Ship Green 2", 153, 255, 153), new(109, "Ship Turquiose", 141, 255, 216), new(110, "Ship Turqiose 2", 154, 255, 189),
		new(111, "Ship Blue", 166, 255, 255), new(112, "Ship Blue 2", 188, 211, 255), new(113, "Ship Blue 3", 166, 197, 255),
		new(114, "Ship Purple", 188, 188, 255), new(115, "Ship Purple 2", 211, 188, 255), new(116, "Ship Purple 3", 232, 188, 255),
		new(117, "Ship Pink", 204, 122, 122), new(118, "Ship Charcoal", 141, 141, 141), new(119, "Ship Charcoal 2", 190, 190, 190),
		new(120, "red - crafter only", 255, 53, 58), new(121, "plum - crafter only", 116, 0, 67),
		new(122, "purple - crafter only", 99, 4, 96), new(123, "dark purple - crafter only", 68, 4, 98),
		new(124, "dusky purple - crafter only", 152, 136, 165), new(125, "light gold - crafter only", 236, 232, 98),
		new(126, "dark gold - crafter only", 144, 114, 0), new(127, "dirty orange - crafter only", 227, 181, 85),
		new(128, "dark tan - crafter only", 175, 161, 134), new(129, "brown - crafter only", 107, 78, 20),
		new(130, "light green - crafter only", 135, 196, 129), new(131, "olive green - crafter only", 78, 89, 10),
		new(132, "cornflower blue - crafter only", 143, 162, 204), new(133, "light gray - crafter only", 154, 154, 154),
		new(134, "hot pink - crafter only", 255, 0, 255), new(135, "dusky rose - crafter only", 230, 145, 217),
		new(136, "sage green - crafter only", 170, 199, 167), new(137, "lime green - crafter only", 114, 255, 0),
		new(138, "gray teal - crafter only", 120, 160, 160), new(139, "gray blue - crafter only", 90, 97, 152),
		new(140, "olive gray - crafter only", 128, 128, 128), new(141, "Navy Blue - crafter only", 0, 0, 74),
		new(142, "Forest Green - crafter only", 0, 64, 0), new(143, "Burgundy - crafter only", 85, 0, 0)
	};

	/// <summary>
	/// Static lookup from model id to item database row, shared across instances and filled by
	/// OnVisibleLoaded; SelectedEquipmentItem reads it to find the search entry for a slot's
	/// current model.
	/// </summary>
	public static Dictionary<int, ConvertedDbItem> DbItemDictionary = new();
	/// <summary>
	/// Works as a pending flag for live color saves: each color change pushes, and the timer
	/// handler pops once and clears the rest, so a burst of changes leads to a single submit.
	/// </summary>
	private readonly ConcurrentStack<int> _colorSaveRequestConcurrentStack = new();
	private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);
	private readonly LoginService _loginService;
	/// <summary>
	/// One-shot 150 ms timer (AutoReset is off) that flushes pending color changes; it only runs
	/// again when something calls Start.
	/// </summary>
	private readonly System.Timers.Timer _throttleSaveTimer;

	/// <summary>
	/// Starts as the same instance as the static ColorItems, not a copy.
	/// </summary>
	private ObservableCollection<EquipmentColorItemModel> _equipmentColors = ColorItems;

	private ObservableCollection<EquipmentPresetItemModel> _equipmentPresets = new();
	private bool _isLiveEquipmentPreview = true;
	private bool _isShowingColorNumbers;
	private bool _isShowingGridView = true;
	private bool _isSortingColorsByHue = true;

	private bool _isSubmitting;
	/// <summary>
	/// True while a preset is being copied into the current loadout, so the item change handlers
	/// skip their per-item live submits and the load can send one combined submit instead.
	/// </summary>
	private bool _loadingPreset;
	private DelegateCommand<object>? _checkAllCommand;
	private DelegateCommand? _closeEditCommand;
	private CollectionViewSource? _colorCollectionViewSource;

	private EquipmentLoadoutItemModel? _currentLoadout;
	private DelegateCommand? _deletePresetCommand;
	private GameService _gameService;
	private ConvertedDbItem? _selectedSearchItem;
	private DelegateCommand<object>? _loadSelectedPresetCommand;
	private EquipmentLoadoutItemModel? _originalLoadout;
	private CollectionViewSource? _presetCollectionViewSource;
	private DelegateCommand? _redoEquipmentCommand;
	private DelegateCommand? _refreshAllCommand;
	private DelegateCommand? _refreshEquipmentCommand;
	private DelegateCommand? _refreshPresetsCommand;
	private DelegateCommand? _savePresetCommand;
	private string? _savePresetName = "New Preset";
	private EquipmentColorItemModel? _selectedEquipmentColor;
	private EquipmentItemModel? _selectedEquipmentItem;
	private CollectionViewSource? _itemSearchCollectionViewSource;
	private EquipmentPresetItemModel? _selectedPreset;
	private DelegateCommand<object>? _submitEditCommand;
	private EditEquipmentView? _view;

	public EditEquipmentViewModel(LoginService loginService, GameService gameService)
	{
		_loginService = loginService;
		GameService = gameService;
		// The filter options raise a refresh request whenever a criterion changes, and the handler
		// re-runs the search view's Filter.
		ItemFilteringOptions = new();
		ItemFilteringOptions.FilterViewRefreshRequest += ItemFilteringOptionsOnFilterViewRefreshRequest;
		ItemSearchCollectionViewSource = new();
		ItemSearchCollectionViewSource.Filter += ItemSearchCollectionViewSourceOnFilter;
		PresetCollectionViewSource = new() { Source = EquipmentPresets };
		PresetCollectionViewSource.Filter += PresetCollectionViewSourceOnFilter;
		// ColorChanged, ModelChanged and PresetChecked are static events, so this view model hears
		// changes from every item and preset model, not only the ones it holds.
		EquipmentPresetItemModel.PresetChecked -= EquipmentPresetItemModelOnPresetChecked;
		EquipmentItemModel.ColorChanged -= EquipmentItemModelOnColorChanged;
		EquipmentItemModel.ModelChanged -= EquipmentItemModelOnModelChanged;
		EquipmentPresetItemModel.PresetChecked += EquipmentPresetItemModelOnPresetChecked;
		EquipmentItemModel.ColorChanged += EquipmentItemModelOnColorChanged;
		EquipmentItemModel.ModelChanged += EquipmentItemModelOnModelChanged;
		// 150 ms is the quiet window for collecting color changes before a live save is sent.
		_throttleSaveTimer = new(TimeSpan.FromMilliseconds(150));
		_throttleSaveTimer.AutoReset = false;
		_throttleSaveTimer.Elapsed += ThrottleSaveTimerOnElapsed;
	}

	public PresetItemFilteringOptions PresetItemFilteringOptions { get; set; } = new();

	public DelegateCommand<object> CheckAllCommand => _checkAllCommand ??= new(async o => await CmdCheckAllCommand(o));

	/// <summary>
	/// Recounted on every read; EquipmentPresetItemModelOnPresetChecked raises change notification
	/// for it so the delete command's CanExecute is checked again.
	/// </summary>
	public int CheckedPresetCount => EquipmentPresets.Count(model => model.IsChecked);

	public DelegateCommand CloseEditCommand => _closeEditCommand ??= new(async () => await CmdCloseEditCommand());

	public CollectionViewSource? ColorCollectionViewSource
	{
		get => _colorCollectionViewSource;
		set
		{
			if (Equals(value, _colorCollectionViewSource)) return;
			_colorCollectionViewSource = value;
			OnPropertyChanged();
		}
	}

	public ConfigSettings ConfigSettings => ConfigManager.Instance.ConfigSettings;

	public EquipmentLoadoutItemModel? CurrentLoadout
	{
		get => _currentLoadout;
		set
		{
			if (Equals(value, _currentLoadout)) return;
			_currentLoadout = value;
			OnPropertyChanged();
			// Raising IsLoadoutChanged here lets SubmitEditCommand, which observes that property,
			// enable or disable itself whenever the loadout is replaced.
			OnPropertyChanged(nameof(IsLoadoutChanged));
		}
	}

	/// <summary>
	/// Enabled only while at least one preset is checked.
	/// </summary>
	public DelegateCommand DeletePresetCommand => _deletePresetCommand ??=
		new DelegateCommand(async () => await CmdDeletePresetCommand(), () => CheckedPresetCount > 0)
			.ObservesProperty(() => CheckedPresetCount);

	public ObservableCollection<EquipmentColorItemModel> EquipmentColors
	{
		get => _equipmentColors;
		set
		{
			if (Equals(value, _equipmentColors)) return;
			_equipmentColors = value;
			OnPropertyChanged();
		}
	}

	public DataGrid? EquipmentGridView { get; set; }

	public ListView? EquipmentListView { get; set; }

	public ObservableCollection<EquipmentPresetItemModel> EquipmentPresets
	{
		get => _equipmentPresets;
		set
		{
			if (Equals(value, _equipmentPresets)) return;
			_equipmentPresets = value;
			OnPropertyChanged();
		}
	}

	public GameService GameService
	{
		get => _gameService;
		set
		{
			if (Equals(value, _gameService)) return;
			_gameService = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Three-state value for a "check all" box: true when every preset is checked, false when none
	/// are or the list is empty, and null when only some are.
	/// </summary>
	public bool? IsAllPresetsChecked
	{
		get
		{
			if (EquipmentPresets.Count == 0) return false;
			if (EquipmentPresets.All(o => o.IsChecked)) return true;
			if (EquipmentPresets.All(o => !o.IsChecked)) return false;
			return null;
		}
	}

	public bool IsLiveEquipmentPreview
	{
		get => _isLiveEquipmentPreview;
		set
		{
			if (value == _isLiveEquipmentPreview) return;
			_isLiveEquipmentPreview = value;
			OnPropertyChanged();
		}
	}

	public bool IsLoadoutChanged
	{
		get
		{
			// Two null loadouts count as unchanged; in every other case EquipmentComparer decides,
			// so one null loadout next to a non-null one depends on how that comparer treats null.
			if (OriginalLoadout == null && CurrentLoadout == null) return false;
			return !EquipmentLoadoutItemModel.EquipmentComparer.Equals(OriginalLoadout, CurrentLoadout);
		}
	}


	public bool IsShowingColorNumbers
	{
		get => _isShowingColorNumbers;
		set
		{
			if (value == _isShowingColorNumbers) return;
			_isShowingColorNumbers = value;
			OnPropertyChanged();
		}
	}

	public bool IsShowingGridView
	{
		get => _isShowingGridView;
		set
		{
			if (value == _isShowingGridView) return;
			_isShowingGridView = value;
			OnPropertyChanged();
		}
	}

	public bool IsSortingColorsByHue
	{
		get => _isSortingColorsByHue;
		set
		{
			if (value == _isSortingColorsByHue) return;
			_isSortingColorsByHue = value;
			OnPropertyChanged();
			// Sorting is applied right after the notification; this needs
			// ColorCollectionViewSource, which OnVisibleLoaded creates.
			HandleColorSorting(value);
		}
	}

	public bool IsSubmitting
	{
		get => _isSubmitting;
		set
		{
			if (value == _isSubmitting) return;
			_isSubmitting = value;
			OnPropertyChanged();
		}
	}

	public ItemFilteringOptions ItemFilteringOptions { get; set; }

	public CollectionViewSource? ItemSearchCollectionViewSource
	{
		get => _itemSearchCollectionViewSource;
		set
		{
			if (Equals(value, _itemSearchCollectionViewSource)) return;
			_itemSearchCollectionViewSource = value;
			OnPropertyChanged();
		}
	}

	public DelegateCommand<object> LoadSelectedPresetCommand =>
		_loadSelectedPresetCommand ??= new(async o => await CmdLoadSelectedPresetCommand(o));

	public EquipmentLoadoutItemModel? OriginalLoadout
	{
		get => _originalLoadout;
		set
		{
			if (Equals(value, _originalLoadout)) return;
			_originalLoadout = value;
			OnPropertyChanged();
			// Replacing the baseline changes the comparison result too, so IsLoadoutChanged is
			// announced as well.
			OnPropertyChanged(nameof(IsLoadoutChanged));
		}
	}

	public CollectionViewSource? PresetCollectionViewSource
	{
		get => _presetCollectionViewSource;
		set
		{
			if (Equals(value, _presetCollectionViewSource)) return;
			_presetCollectionViewSource = value;
			OnPropertyChanged();
		}
	}

	public DelegateCommand RedoEquipmentCommand => _redoEquipmentCommand ??= new(async () => await CmdRedoEquipmentCommand());

	public DelegateCommand RefreshAllCommand => _refreshAllCommand ??= new(async () => await CmdRefreshAllCommand());

	public DelegateCommand RefreshEquipmentCommand =>
		_refreshEquipmentCommand ??= new(async () => await CmdRefreshEquipmentCommand());

	public DelegateCommand RefreshPresetsCommand =>
		_refreshPresetsCommand ??= new(async () => await CmdRefreshPresetsCommand());

	public DelegateCommand SavePresetCommand => _savePresetCommand ??= new(async () => await CmdSavePresetCommand());

	public string? SavePresetName
	{
		get => _savePresetName;
		set
		{
			if (value == _savePresetName) return;
			_savePresetName = value;
			OnPropertyChanged();
		}
	}

	public EquipmentColorItemModel? SelectedEquipmentColor
	{
		get => _selectedEquipmentColor;
		set
		{
			if (Equals(value, _selectedEquipmentColor)) return;
			_selectedEquipmentColor = value;
			// Applies the picked color to every selected slot in the current loadout, not only to
			// SelectedEquipmentItem; each Color assignment can raise ColorChanged, which leads to
			// a throttled live save.
			if (value != null && SelectedEquipmentItem != null)
				foreach (var model in CurrentLoadout!.Equipment.Where(o => o.IsSelected))
					model.Color = value.ColorId;
			OnPropertyChanged();
		}
	}

	public EquipmentItemModel? SelectedEquipmentItem
	{
		get => _selectedEquipmentItem;
		set
		{
			if (Equals(value, _selectedEquipmentItem)) return;
			_selectedEquipmentItem = value;
			OnPropertyChanged();
			if (value != null)
			{
				// Keeps the color picker in step with the newly selected slot; this goes through
				// the SelectedEquipmentColor setter, so the found color is also written to the
				// selected slots.
				SelectedEquipmentColor = ColorItems.FirstOrDefault(o => o.ColorId == value.Color);
				// The search is limited to the union of the categories of all selected slots; for
				// example, selecting two slots with categories {A} and {B, C} gives active
				// categories A, B and C.
				ItemFilteringOptions.ActiveCategories = new(CurrentLoadout!.Equipment.Where(o => o.IsSelected)
					.SelectMany(o => o.Categories).ToArray());
				if (DbItemDictionary != null && DbItemDictionary.Count > 0)
				{
					// TryGetValue leaves selectedSearchItem null when the model id is not in the
					// database, which clears the search selection.
					DbItemDictionary.TryGetValue(value.Model, out var selectedSearchItem);
					SelectedSearchItem = selectedSearchItem;
					if (selectedSearchItem != null)
						Application.Current.Dispatcher.InvokeAsync(async () =>
							{
								try
								{
									if (EquipmentListView != null
									    && EquipmentListView.IsVisible)
									{
										ItemSearchCollectionViewSource.View.MoveCurrentTo(selectedSearchItem);
										var currentPosition = ItemSearchCollectionViewSource.View.CurrentPosition;
										var searchResults =
											EquipmentListView.FindChild<ScrollViewer>();
										// Integer division groups positions in fours before
										// scaling by 44; for example, position 9 gives (1 + 9) / 4
										// = 2 and an offset of 88, and positions 3 to 6 all give
										// 44.
										var currentPositionScroll =
											(1 + currentPosition) / 4 * 44;
										searchResults?.ScrollToVerticalOffset(
											currentPositionScroll);
									}
								}
								catch (Exception) { }
							}).Task.ConfigureAwait(false);
				}
			}
		}
	}

	public EquipmentPresetItemModel? SelectedPreset
	{
		get => _selectedPreset;
		set
		{
			if (Equals(value, _selectedPreset)) return;
			_selectedPreset = value;
			OnPropertyChanged();
			if (value != null)
				SavePresetName = value.PresetName;
		}
	}

	public ConvertedDbItem? SelectedSearchItem
	{
		get => _selectedSearchItem;
		set
		{
			if (Equals(value, _selectedSearchItem)) return;
			_selectedSearchItem = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Passes a non-null first argument so a successful submit makes the current loadout the new
	/// baseline, and sets isSaveButton so the request is sent with SaveComplete.
	/// </summary>
	public DelegateCommand<object> SubmitEditCommand => _submitEditCommand ??= new DelegateCommand<object>(async o =>
			await CmdSubmitEditCommand(true, isSaveButton: true),
		o => IsLoadoutChanged).ObservesProperty(() => IsLoadoutChanged);

	public EditEquipmentView? View
	{
		get => _view;
		set
		{
			if (Equals(value, _view)) return;
			_view = value;
			OnPropertyChanged();
		}
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// True sorts by hue, with saturation and then brightness breaking ties; false sorts by
	/// ColorId. Both branches clear the existing descriptions first, so sort keys never pile up.
	/// </summary>
	private void HandleColorSorting(bool value)
	{
		if (value)
		{
			ColorCollectionViewSource!.SortDescriptions.Clear();
			ColorCollectionViewSource.SortDescriptions.Add(new(nameof(EquipmentColorItemModel.Hue),
				ListSortDirection.Ascending));
			ColorCollectionViewSource.SortDescriptions.Add(new(nameof(EquipmentColorItemModel.Saturation),
				ListSortDirection.Ascending));
			ColorCollectionViewSource.SortDescriptions.Add(new(nameof(EquipmentColorItemModel.Brightness),
				ListSortDirection.Ascending));
		}
		else
		{
			ColorCollectionViewSource!.SortDescriptions.Clear();
			ColorCollectionViewSource.SortDescriptions.Add(new(nameof(EquipmentColorItemModel.ColorId),
				ListSortDirection.Ascending));
		}
	}

	#region Commands

	/// <summary>
	/// With rows selected in the grid, only those rows toggle: they all become unchecked if all
	/// were checked, otherwise they all become checked. With no selection, the whole list toggles
	/// using IsAllPresetsChecked.
	/// </summary>
	public async Task CmdCheckAllCommand(object obj)
	{
		if (obj is DataGrid dataGrid && dataGrid.SelectedItems.Count > 0)
		{
			var selectedItems = dataGrid.SelectedItems.OfType<EquipmentPresetItemModel>().ToList();
			var isTargetValue = selectedItems.All(o => o.IsChecked);
			foreach (var item in selectedItems)
				item.IsChecked = !isTargetValue;
		}
		else
		{
			// A mixed state (null) counts as false, so a partly checked list becomes fully checked
			// instead of cleared.
			var isTargetValue = IsAllPresetsChecked ?? false;
			foreach (var item in EquipmentPresets)
				item.IsChecked = !isTargetValue;
		}
	}

	/// <summary>
	/// Copies a preset onto the current loadout slot by slot. Only slots present in the current
	/// loadout and enabled take the preset's model and color; other preset entries are ignored.
	/// </summary>
	public async Task CmdLoadSelectedPresetCommand(object obj)
	{
		if (obj is EquipmentPresetItemModel preset)
			await Task.Run(async () =>
			{
				var equipmentChanged = false;
				_loadingPreset = true;
				// Create loadout to test changes against
				var existingLoadout = OriginalLoadout.Clone();
				foreach (var presetItem in preset.Equipment)
				{
					var existingItem =
						CurrentLoadout!.Equipment.FirstOrDefault(c => c.EquipmentSlot == presetItem.EquipmentSlot);
					if (existingItem is { IsEnabled: true })
					{
						existingItem.Model = presetItem.Model;
						existingItem.Color = presetItem.Color;
						equipmentChanged = true;
					}
				}

				// Cleared before the submit so later edits go back to triggering live updates.
				_loadingPreset = false;
				if (IsLiveEquipmentPreview && equipmentChanged)
					await CmdSubmitEditCommand(null, false, true);
				// Update equipment comparison accordingly
				await Application.Current.Dispatcher.Invoke(async () =>
				{
					OriginalLoadout = existingLoadout;
					CurrentLoadout = CurrentLoadout;
					_ = IsLoadoutChanged;
					OnPropertyChanged(nameof(IsLoadoutChanged));
				});
			});
	}

	public async Task CmdRefreshPresetsCommand()
	{
		try
		{
			// Selection and checkmarks are saved by preset name, since the reload replaces every
			// preset object; presets that vanished on the server simply lose their state.
			var previousName = SelectedPreset?.PresetName;
			var oldChecked = EquipmentPresets.Where(o => o.IsChecked).Select(o => o.PresetName).ToList();
			var presetResponses = await HttpUtil.Request<ListEquipmentPresetResponse>(_loginService.LoginClient,
				new ListEquipmentPreset());
			// When the request returns null the existing list is kept, and the saved selection and
			// checkmarks are applied to it again.
			if (presetResponses != null)
			{
				var presets = presetResponses?.Presets?.Select(o =>
				{
					var converted = o.ConvertTo<EquipmentPresetItemModel>();
					// Equipment is assigned separately after ConvertTo, so the converted model
					// holds the response's equipment collection itself.
					converted.Equipment = o.Equipment;
					return converted;
				});
				EquipmentPresets.Clear();
				EquipmentPresets.AddRange(presets!);
			}
			if (!string.IsNullOrWhiteSpace(previousName))
				SelectedPreset = EquipmentPresets.FirstOrDefault(o => o.PresetName == previousName);
			foreach (var p in oldChecked)
			{
				var preset = EquipmentPresets.FirstOrDefault(o => o.PresetName == p);
				if (preset != null)
					preset.IsChecked = true;
			}
		}
		catch (Exception e)
		{
			_log?.Warn(e);
		}
	}

	/// <summary>
	/// Saves the whole current loadout under SavePresetName and then reloads the list; a blank name
	/// sends nothing. Converting with all set to true also clears IsChanged on every item.
	/// </summary>
	public async Task CmdSavePresetCommand()
	{
		if (string.IsNullOrWhiteSpace(SavePresetName))
			return;
		await HttpUtil.Request<UpdateEquipmentPresetResponse>(_loginService.LoginClient, new UpdateEquipmentPreset
		{
			Preset = new()
			{
				Equipment = ConvertEquipItemModelToAvalon(CurrentLoadout!.Equipment, true),
				PresetName = SavePresetName!
			}
		});
		await CmdRefreshPresetsCommand();
	}

	/// <summary>
	/// Sends one delete request per checked preset, one after another; the list reloads only if at
	/// least one request reports success.
	/// </summary>
	public async Task CmdDeletePresetCommand()
	{
		if (CheckedPresetCount == 0)
			return;
		var success = false;
		foreach (var item in EquipmentPresets.Where(o => o.IsChecked))
		{
			var response = await HttpUtil.Request<DeleteEquipmentPresetResponse>(_loginService.LoginClient,
				new DeleteEquipmentPreset { PresetName = item.PresetName });
			if (response.Success)
				success = true;
		}

		if (success)
			await CmdRefreshPresetsCommand();
	}

	/// <summary>
	/// Parameters: a non-null o makes the result the new baseline; skipRefresh skips reloading from
	/// the server; ignoreChanged sends every slot instead of only flagged ones; isSaveButton marks
	/// the request as a completed save.
	/// </summary>
	public async Task CmdSubmitEditCommand(object o = null, bool skipRefresh = false, bool ignoreChanged = false,
		bool isSaveButton = false)
	{
		// A call made while another submit is running returns at once and is not queued; changes
		// it would have sent stay flagged for the next submit.
		if (IsSubmitting)
			return;
		await Task.Run(async () =>
		{
			List<EquipmentItemModel>? pendingItems = null;
			try
			{
				IsSubmitting = true;
				if (CurrentLoadout != null)
				{
					// Captured before conversion, because ConvertEquipItemModelToAvalon clears the
					// IsChanged flags that the catch block uses to mark the items as unsent again.
					pendingItems = CurrentLoadout.Equipment.Where(x => ignoreChanged || x.IsChanged).ToList();
					var convertedEquipment = ConvertEquipItemModelToAvalon(CurrentLoadout.Equipment, ignoreChanged);
					// When nothing is flagged the server is not contacted, but the refresh and the
					// baseline update below still happen.
					if (convertedEquipment.Count > 0)
					{
						var response = await HttpUtil.Request<UpdateEquipmentPreviewResponse>(_loginService.LoginClient,
							new UpdateEquipmentPreview
							{
								Items = convertedEquipment,
								SaveComplete = isSaveButton
							});
						// Request gives null when the request failed, which the catch below handles.
						if (response == null)
							throw new HttpRequestException("The equipment update was not sent.");
					}
					if (!skipRefresh)
						await CmdRefreshEquipmentCommand(skipRefresh);
					// Runs after the refresh, so the baseline is a clone of the freshly loaded
					// loadout.
					if (o != null)
						OriginalLoadout = CurrentLoadout?.Clone();
				}
			}
			catch (Exception e)
			{
				// Keep the unsent items flagged so a later submit sends them again.
				if (pendingItems != null)
					foreach (var item in pendingItems)
						item.IsChanged = true;
				_log?.Warn(e);
			}
			finally
			{
				// Cleared in finally so a failed request does not leave later submits blocked for
				// good.
				IsSubmitting = false;
			}
		});
	}

	/// <summary>
	/// Returns Affirmative without asking when there are no changes; otherwise it shows the dialog
	/// and returns whatever result the dialog recorded.
	/// </summary>
	public async Task<MessageDialogResult?> CmdCloseEditCommand()
	{
		if (IsLoadoutChanged)
		{
			var messageBoxModel = new DialogMessageItemModel
			{
				Message = "Are you sure you wish to discard equipment changes?",
				FontSize = 24,
				Header = "Unsaved Equipment",
				AcceptText = "Save Equipment",
				DeclineText = "Discard Changes",
				IsCancelButtonVisible = true,
				Icon = new PackIconMaterial
				{
					Kind = (PackIconMaterialKind)2115
				},
				AffirmAction = async () =>
				{
					// Save: sends every slot with the save flag and takes the result as the new
					// baseline before closing.
					await CmdSubmitEditCommand(true, false, true, true);
					ShutdownLoadout();
				},
				DeclineAction = async () =>
				{
					// Discard: puts back the baseline and sends all of its slots so the server
					// preview matches the original equipment again.
					CurrentLoadout = OriginalLoadout;
					await CmdSubmitEditCommand(null, false, true);
					ShutdownLoadout();
				}
			};
			await ApplicationCommands.OpenDialog(messageBoxModel, false);
			return messageBoxModel.DialogResult;
		}

		ShutdownLoadout();
		return MessageDialogResult.Affirmative;
	}

	/// <summary>
	/// Marks the equipment and macro views closed at once, but keeps the loadouts for two seconds
	/// and clears them only if the equipment view has not been opened again in that time.
	/// </summary>
	private void ShutdownLoadout()
	{
		GameService.IsEquipmentViewOpen = false;
		GameService.IsMacroViewOpen = false;
		Task.Run(async () =>
		{
			await Task.Delay(2000);
			if (!GameService.IsEquipmentViewOpen)
			{
				CurrentLoadout = null;
				OriginalLoadout = null;
			}
		});
	}

	/// <summary>
	/// With all set to true it converts every item, otherwise only the flagged ones; converting
	/// clears each flag. ToList runs that side effect immediately. A null collection gives null,
	/// not an empty list.
	/// </summary>
	private static List<AvalonEquipmentItem> ConvertEquipItemModelToAvalon(
		ObservableCollection<EquipmentItemModel>? equipment, bool all = false)
	{
		if (equipment != null)
			return equipment.Where(o => all || o.IsChanged)
				.Select(o =>
				{
					o.IsChanged = false;
					return o.ConvertTo<AvalonEquipmentItem>();
				}).ToList();
		return null;
	}

	/// <summary>
	/// Loads equipment first and presets after, one waiting for the other.
	/// </summary>
	public async Task CmdRefreshAllCommand()
	{
		await CmdRefreshEquipmentCommand();
		await CmdRefreshPresetsCommand();
	}

	/// <summary>
	/// Rebuilds CurrentLoadout from the server's live equipment with new item objects. With
	/// skipClone set, an existing baseline is kept so unsaved differences still show; without it,
	/// or when there is no baseline yet, the new loadout becomes the baseline.
	/// </summary>
	public async Task CmdRefreshEquipmentCommand(bool skipClone = false)
	{
		var previousSelected = SelectedEquipmentItem;
		try
		{
			// A new authenticated client is made for this call and disposed when the method ends.
			using var client = _loginService.GetDefaultAuthClient();
			var response = await HttpUtil.Request<ListEquipmentPreviewResponse>(client, new ListEquipmentPreview());
			if (response != null)
			{
				CurrentLoadout = new()
				{
					Equipment = new ObservableCollection<EquipmentItemModel>(response.Equipment.Select(o =>
					{
						var converted = o.ConvertTo<EquipmentItemModel>();
						// Set after ConvertTo has filled the item's values.
						converted.IsInitialized = true;
						converted.EquipmentSlot = o.EquipmentSlot;
						// Places each slot in the editor's grid layout, e.g. BOOTS at column 4,
						// row 3 and GLOVES at column 0, row 0; slots not listed here keep whatever
						// position ConvertTo gave them.
						switch (o.EquipmentSlot)
						{
							case EAvalonEquipmentSlot.OTHER_MOUNT:
								converted.GridColumn = 0;
								converted.GridRow = 3;
								break;
							case EAvalonEquipmentSlot.CHEST:
								converted.GridColumn = 1;
								converted.GridRow = 3;
								break;
							case EAvalonEquipmentSlot.HOST_MOUNT:
								converted.GridColumn = 2;
								converted.GridRow = 3;
								break;
							case EAvalonEquipmentSlot.MOUNT_HARNESS:
								converted.GridColumn = 3;
								converted.GridRow = 3;
								break;
							case EAvalonEquipmentSlot.SHIELD:
								converted.GridColumn = 4;
								converted.GridRow = 0;
								break;
							case EAvalonEquipmentSlot.PRIMARY:
								converted.GridColumn = 4;
								converted.GridRow = 1;
								break;
							case EAvalonEquipmentSlot.SECONDARY:
								converted.GridColumn = 4;
								converted.GridRow = 2;
								break;
							case EAvalonEquipmentSlot.GLOVES:
								converted.GridColumn = 0;
								converted.GridRow = 0;
								break;
							case EAvalonEquipmentSlot.BOOTS:
								converted.GridColumn = 4;
								converted.GridRow = 3;
								break;
							case EAvalonEquipmentSlot.ORNA_CHEST:
								converted.GridColumn = 0;
								converted.GridRow = 2;
								break;
							case EAvalonEquipmentSlot.ORNA_BACK:
								converted.GridColumn = 0;
								converted.GridRow = 1;
								break;
						}

						return converted;
					})),
					LoadoutName = "Live"
				};
			}
			else
			{
				// A failed or empty response leaves no current loadout; when a baseline exists and
				// skipClone is false, the baseline is cleared as well.
				CurrentLoadout = null;
			}

			if (OriginalLoadout == null || !skipClone)
			{
				// ??= only picks the first slot when nothing was selected before.
				SelectedEquipmentItem ??= CurrentLoadout?.Equipment?.FirstOrDefault();
				OriginalLoadout = CurrentLoadout?.Clone();
			}

			// The old selection points at an item from the replaced loadout, so it is matched
			// again by grid cell.
			if (previousSelected != null && CurrentLoadout != null)
			{
				var selectedItem = CurrentLoadout?.Equipment?.FirstOrDefault(o =>
					o.GridColumn == previousSelected.GridColumn && o.GridRow == previousSelected.GridRow);
				SelectedEquipmentItem = selectedItem;
			}
		}
		catch (Exception e) { }
	}

	/// <summary>
	/// Bound to RedoEquipmentCommand; running it does nothing.
	/// </summary>
	public async Task CmdRedoEquipmentCommand() { }

	#endregion

	#region Events

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
	{
		PropertyChanged?.Invoke(this, new(propertyName));
	}

	/// <summary>
	/// Loads the whole item database on a worker thread, builds the static lookup and the search
	/// source, then on the UI thread creates the sorted color view and refreshes the slot images.
	/// Exceptions inside the task are not caught by the surrounding try.
	/// </summary>
	public void OnVisibleLoaded()
	{
		try
		{
			Task.Run(async () =>
			{
				using var dbContext = new ItemDbContext();
				var rawConvertedDic = dbContext.Item.ToList();
				var dbItemDictionary = rawConvertedDic.Select(o => o.ConvertTo<ConvertedDbItem>()).ToList();
				DbItemDictionary.Clear();
				foreach (var item in dbItemDictionary)
					DbItemDictionary.TryAdd(item.ModelId, item);
				ItemSearchCollectionViewSource.Dispatcher.InvokeAsync(() =>
					{
						// The search view is given the converted list, not the dictionary, and is
						// filtered again right after.
						ItemSearchCollectionViewSource.Source = dbItemDictionary;
						ItemFilteringOptionsOnFilterViewRefreshRequest();
					});
				ThreadUtil.InvokeIfNecessary(() =>
				{
					ColorCollectionViewSource = new()
					{
						Source = EquipmentColors
					};
					HandleColorSorting(IsSortingColorsByHue);
					ControlUtil.RefreshView(ColorCollectionViewSource, "OnVisibleLoaded");
					OnPropertyChanged(nameof(SelectedEquipmentColor));
					// Update Images for real
					foreach (var model in CurrentLoadout!.Equipment) 
						model.UpdateImage();
				});
			});
		}
		catch (Exception) { }
	}

	/// <summary>
	/// Runs on a timer thread. A pending entry causes one submit of flagged items without a
	/// refresh; the timer is then restarted so that changes pushed during that submit get their own
	/// later pass. With nothing pending the timer stays stopped.
	/// </summary>
	private void ThrottleSaveTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		// Live Update
		if (_colorSaveRequestConcurrentStack.TryPop(out var _))
		{
			_colorSaveRequestConcurrentStack.Clear();
			Task.Run(async () =>
			{
				await CmdSubmitEditCommand(skipRefresh: true);
				await Application.Current.Dispatcher.Invoke(async () => { OnPropertyChanged(nameof(IsLoadoutChanged)); });
			});
			_throttleSaveTimer.Start();
		}
	}

	private void EquipmentPresetItemModelOnPresetChecked(EquipmentPresetItemModel obj)
	{
		OnPropertyChanged(nameof(CheckedPresetCount));
		OnPropertyChanged(nameof(IsAllPresetsChecked));
	}

	/// <summary>
	/// Presets are shown or hidden according to PresetItemFilteringOptions.
	/// </summary>
	private void PresetCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
	{
		if (e.Item is EquipmentPresetItemModel data) e.Accepted = PresetItemFilteringOptions!.ShouldShow(data);
	}

	/// <summary>
	/// With live preview on, a model change sends flagged items right away unless a submit or a
	/// preset load is already running; the skipped change stays flagged for the next submit. With
	/// it off, only the changed state is announced.
	/// </summary>
	private async void EquipmentItemModelOnModelChanged(EquipmentItemModel obj)
	{
		// Live Update
		await Task.Run(async () =>
		{
			if (IsLiveEquipmentPreview)
			{
				if (!IsSubmitting && !_loadingPreset)
				{
					_ = IsLoadoutChanged;
					await CmdSubmitEditCommand(skipRefresh: true);
					_ = IsLoadoutChanged;
					OnPropertyChanged(nameof(IsLoadoutChanged));
				}
			}
			else
			{
				OnPropertyChanged(nameof(IsLoadoutChanged));
			}
		});
	}

	/// <summary>
	/// Color changes are throttled rather than sent one by one: each change adds a pending entry
	/// and starts the 150 ms timer, which submits them together.
	/// </summary>
	private async void EquipmentItemModelOnColorChanged(EquipmentItemModel obj)
	{
		// Live Update
		await Task.Run(async () =>
		{
			if (IsLiveEquipmentPreview)
			{
				if (!_loadingPreset)
				{
					_colorSaveRequestConcurrentStack.Push(obj.Color);
					_throttleSaveTimer.Start();
				}
			}
			else
			{
				OnPropertyChanged(nameof(IsLoadoutChanged));
			}
		});
	}

	/// <summary>
	/// Does nothing until the search view source exists; the refresh is started and not awaited.
	/// </summary>
	private void ItemFilteringOptionsOnFilterViewRefreshRequest()
	{
		var itemSearchCollectionViewSource = ItemSearchCollectionViewSource;
		if (itemSearchCollectionViewSource == null) return;
		ControlUtil.RefreshView(itemSearchCollectionViewSource, nameof(ItemFilteringOptionsOnFilterViewRefreshRequest)).ConfigureAwait(false);
	}

	/// <summary>
	/// Nothing is listed while no slot is selected, because the category filter depends on the
	/// selected slots; entries that are not database items are hidden too.
	/// </summary>
	private void ItemSearchCollectionViewSourceOnFilter(object sender, FilterEventArgs e)
	{
		if (SelectedEquipmentItem == null)
		{
			e.Accepted = false;
			return;
		}

		if (e.Item is ConvertedDbItem data)
			e.Accepted = ItemFilteringOptions!.ShouldShow(data);
		else
			e.Accepted = false;
	}

	#endregion

	/// <summary>
	/// Releases nothing; the static event subscriptions and the timer set up in the constructor are
	/// left as they are.
	/// </summary>
	public void Dispose() { }
}

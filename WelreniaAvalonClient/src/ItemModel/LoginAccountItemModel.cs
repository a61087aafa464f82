/*
 * Represents one linked game account with its credentials and a list of character logins.
 * UpdateCharacterList runs whenever the list is replaced. It marks favourites from runtime
 * settings, builds a sorted or realm-grouped CollectionViewSource with a filter and live sorting
 * on IsFavorite, and for the default account may pick the most recently played character as the
 * current selection. GetLoginAccountItemModels builds these models from a linked-accounts
 * response. Equality compares alias, password and username.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Extensions;
using Welrenia.Avalon.Client.Extensions.Converter;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Communication.Annotations;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using log4net;
using Newtonsoft.Json;
using ServiceStack;

namespace Welrenia.Avalon.Client.ItemModel;

public class LoginAccountItemModel : INotifyPropertyChanged, IApiDaocLinkedAccount
{
    /// <summary>
    /// Starts as an empty collection so UpdateCharacterList can iterate it before any list is
    /// assigned.
    /// </summary>
    private ObservableCollection<CharacterLoginItemModel> _characterLogins = new();
    private string _alias;
    private string _password;
    private string _username;
    private CollectionViewSource _characterLoginViewSource;
    private string _filterText;
    private bool _isDefault;


    public LoginAccountItemModel()
    {
    }

    /// <summary>
    /// Alias, Password and Username each also raise IsAbleToCreate, because that property is
    /// computed from all three.
    /// </summary>
    public string Alias
    {
        get => _alias;
        set
        {
            if (value == _alias) return;
            _alias = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsAbleToCreate));
        }
    }

    public ObservableCollection<CharacterLoginItemModel> CharacterLogins
    {
        get => _characterLogins;
        set
        {
            // Every new collection rebuilds the view through UpdateCharacterList, so assigning the
            // same instance again does nothing.
            if (Equals(value, _characterLogins)) return;
            _characterLogins = value;
            OnPropertyChanged();
            UpdateCharacterList();
        }
    }

    /// <summary>
    /// The whole rebuild is passed to ThreadUtil.InvokeIfNecessary. Order matters: favourites are
    /// marked before the view is built so the first sort already sees them, and the filter and live
    /// sorting are attached before RefreshCharacterView applies them.
    /// </summary>
    public void UpdateCharacterList()
    {
        ThreadUtil.InvokeIfNecessary(
            () =>
            {
                // Captured before the rebuild so the selection rule below compares against the
                // selection that existed on entry.
                var selected = GameService.SelectedCharacterLogin;

                // Mark favorites
                var runtimeCharacterSettings = ConfigManager.Instance.RuntimeSettings.RuntimeCharacterSelectSettings;
                foreach (var characterLogin in CharacterLogins)
                {
                    var name = characterLogin?.GameCharacter?.Name;
                    // A null entry or a blank name is never a favourite; a favourite is matched by
                    // exact name in the settings' Favorites.
                    var isFavorite = false == string.IsNullOrWhiteSpace(name)
                                      && runtimeCharacterSettings.Favorites.Contains(name);
                    if (characterLogin != null) characterLogin.IsFavorite = isFavorite;
                }

                // A new view source is made on each call, so sort and group descriptions from
                // earlier calls never pile up, and the setter tells bindings to switch to it.
                CharacterLoginViewSource = new CollectionViewSource {Source = CharacterLogins};
                
                if(ConfigManager.Instance.RuntimeSettings.RuntimeCharacterSelectSettings.IsSortingByList)
                {
                    // List mode: favourites first, then the newest LastPlayed, with ties ordered
                    // by name A to Z.
                    CharacterLoginViewSource.SortDescriptions.Add(
                        new SortDescription(
                            $"{nameof(CharacterLoginItemModel.IsFavorite)}"
                            , ListSortDirection.Descending
                        )
                    );
                    CharacterLoginViewSource.SortDescriptions.Add(
                        new SortDescription("GameCharacter.LastPlayed", ListSortDirection.Descending)
                    );
                    CharacterLoginViewSource.SortDescriptions.Add(
                        new SortDescription("GameCharacter.Name", ListSortDirection.Ascending)
                    );
                }
                else
                {
                    // Realm mode groups by realm and sorts by realm first so each group's items
                    // are contiguous, then by class string and name inside each group.
                    CharacterLoginViewSource.GroupDescriptions.Add(new PropertyGroupDescription("GameCharacter.Realm"));
                    CharacterLoginViewSource.SortDescriptions.Add(
                        new SortDescription("GameCharacter.Realm", ListSortDirection.Ascending)
                    );
                    CharacterLoginViewSource.SortDescriptions.Add(
                        new SortDescription("GameCharacter.ClassString", ListSortDirection.Ascending)
                    );
                    CharacterLoginViewSource.SortDescriptions.Add(
                        new SortDescription("GameCharacter.Name", ListSortDirection.Ascending)
                    );
                }

                
                CharacterLoginViewSource.Filter += CharacterLoginViewSourceOnFilter;
                // Live sorting on IsFavorite moves an entry as soon as its favourite flag changes,
                // with no rebuild.
                CharacterLoginViewSource.LiveSortingProperties
                    .Add(nameof(CharacterLoginItemModel.IsFavorite));
                CharacterLoginViewSource.IsLiveSortingRequested = true;

                RefreshCharacterView();


                // Ascending by LastPlayed and then LastOrDefault picks the latest played
                // character; the result is null when no entry has a GameCharacter.
                var lastPlayed = CharacterLogins
                    .Where(o => o.GameCharacter != null)
                    .OrderBy(o => o.GameCharacter.LastPlayed).LastOrDefault();
                // Only the default account auto-selects. It does so when nothing is selected, or
                // when the selection belongs to the same user but another account. For example, if
                // user U has account A selected and this is U's default account B, the selection
                // moves to B's latest character.
                if (IsDefault)
                {
                    if (selected == null
                        || (AccountId != selected.AccountId && UserId == selected.UserId)
                       )
                    {
                        GameService.SelectedCharacterLogin = lastPlayed;
                    }
                }
            }
        );
    }

    /// <summary>
    /// View-only state marked JsonIgnore is left out when the model is serialized.
    /// </summary>
    [JsonIgnore]
    public CollectionViewSource CharacterLoginViewSource
    {
        get => _characterLoginViewSource;
        set
        {
            if (Equals(value, _characterLoginViewSource)) return;
            _characterLoginViewSource = value;
            OnPropertyChanged();
        }
    }

    public DateTimeOffset? DateCreated { get; set; }

    public DateTimeOffset? DateModified { get; set; }

    [JsonIgnore]
    public string FilterText
    {
        get => _filterText;
        set
        {
            if (value == _filterText) return;
            _filterText = value;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public GameService GameService
    {
        // Resolved from LoginService.Instance on every read instead of being stored.
        get => LoginService.Instance.GameService;
    }

    public Guid InternalId { get; set; }

    

    /// <summary>
    /// True only when alias, username and password all contain non-whitespace text.
    /// </summary>
    [JsonIgnore]
    public bool IsAbleToCreate => false == string.IsNullOrWhiteSpace(Alias)
                                  && false == string.IsNullOrWhiteSpace(Username)
                                  && false == string.IsNullOrWhiteSpace(Password)
        ;

    /// <summary>
    /// Password goes through BaseStringConverter in JSON rather than being written as plain text.
    /// </summary>
    [JsonConverter(typeof(BaseStringConverter))]
    public string Password
    {
        get => _password;
        set
        {
            if (value == _password) return;
            _password = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsAbleToCreate));
        }
    }

    public string Username
    {
        get => _username;
        set
        {
            if (value == _username) return;
            _username = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsAbleToCreate));
        }
    }

    public Guid? AccountId { get; set; }
    public string AccountName { get; set; }
    public string AccountPassword { get; set; }
    public Guid UserId { get; set; }
    public string ArenaNickname { get; set; }

    public bool IsDefault
    {
        get => _isDefault;
        set
        {
            if (value == _isDefault) return;
            _isDefault = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private static readonly IEqualityComparer<LoginAccountItemModel> _AliasPasswordUsernameComparer
        = new AliasPasswordUsernameEqualityComparer();
    public static IEqualityComparer<LoginAccountItemModel> AliasPasswordUsernameComparer
    {
        get { return _AliasPasswordUsernameComparer; }
    }

    /// <summary>
    /// Requires CharacterLoginViewSource to exist already; UpdateCharacterList builds it before
    /// calling this.
    /// </summary>
    public void RefreshCharacterView()
    {
        CharacterLoginViewSource.View.Refresh();
    }

    /// <summary>
    /// Uses the alias/password/username comparer, so null or any other type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        return AliasPasswordUsernameComparer.Equals(this, obj as LoginAccountItemModel);
    }

    public override string ToString()
    {
        return $"{nameof(_alias)}: {_alias}, {nameof(_password)}: {_password}, {nameof(_username)}: {_username}";
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy: the clone shares the collection, the view source and
    /// the PropertyChanged subscribers with the original.
    /// </summary>
    public LoginAccountItemModel Clone()
    {
        return MemberwiseClone() as LoginAccountItemModel;
    }

    #region EqualityComparers

    

    private sealed class AliasPasswordUsernameEqualityComparer : IEqualityComparer<LoginAccountItemModel>
    {
        public bool Equals(LoginAccountItemModel x, LoginAccountItemModel y)
        {
            // Strings are compared with ==, which is ordinal and case-sensitive, and null x or y
            // gives false.
            return y != null && x != null && x._alias == y._alias && x._password == y._password &&
                   x._username == y._username;
        }

        public int GetHashCode(LoginAccountItemModel obj)
        {
            // Combines the three hashes as ((alias*397)^password)*397^username, with a null field
            // counting as 0; for example, all three null gives 0.
            return (((obj._alias != null ? obj._alias.GetHashCode() : 0) * 397) ^
                    (obj._password != null ? obj._password.GetHashCode() : 0)) * 397 ^
                   (obj._username != null ? obj._username.GetHashCode() : 0);
        }
    }

    #endregion

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns null, not an empty list, when the response or its Accounts is null. Alias and
    /// Username both come from AccountName and Password from AccountPassword. Each assignment to
    /// CharacterLogins also runs UpdateCharacterList for that account.
    /// </summary>
    public static List<LoginAccountItemModel> GetLoginAccountItemModels(ListLinkedAccountsResponse accounts)
    {
        return accounts?.Accounts
            ?.Select(
                o =>
                {
                    // ConvertTo copies matching properties first; the lines after it then
                    // overwrite the credential fields.
                    var loginAccountItemModel = o.ConvertTo<LoginAccountItemModel>();
                    loginAccountItemModel.Alias = o.AccountName;
                    loginAccountItemModel.Username = o.AccountName;
                    loginAccountItemModel.Password = o.AccountPassword;
                    loginAccountItemModel.CharacterLogins = new ObservableCollection<CharacterLoginItemModel>(
                        o.Characters
                            .Select(
                                avalonCharacter =>
                                {
                                    var gci = avalonCharacter.ConvertTo<GameCharacterItemModel>();
                                    // Each character is tagged with its owner's UserId and
                                    // AccountId, and a missing AccountId becomes Guid.Empty.
                                    var cli = new CharacterLoginItemModel()
                                    {
                                        UserId = o.UserId,
                                        AccountId = o.AccountId ?? Guid.Empty,
                                        GameCharacter = gci,
                                    };
                                    return cli;
                                }
                            ).ToList()
                    );
                    return loginAccountItemModel;
                }
            )
            .ToList();
    }

    /// <summary>
    /// Items that are not CharacterLoginItemModel are left at the default acceptance. The search
    /// text comes from the current MainControlViewModel, not from FilterText.
    /// </summary>
    private void CharacterLoginViewSourceOnFilter(object sender, FilterEventArgs e)
    {
        if (e.Item is CharacterLoginItemModel cli)
        {
            var result = true;

            var characterFilterText = MainControlViewModel.CurrentMainControlViewModel.CharacterFilterText;
            if (false == string.IsNullOrWhiteSpace(characterFilterText))
            {
                // Case-insensitive substring match on name or class; for example the text "An"
                // matches any name containing "an".
                result = cli.GameCharacter?.Name?.ToLower().Contains(characterFilterText.ToLower()) == true
                         || cli.GameCharacter?.Class.ToString().ToLower().Contains(characterFilterText.ToLower()) == true
                    ;
            }


            // The favourites-only setting is applied only after the text test passes, so an item
            // must pass both tests.
            if (result)
            {
                if (ConfigManager.Instance.RuntimeSettings.RuntimeCharacterSelectSettings.IsShowingOnlyFavorites)
                {
                    result = cli.IsFavorite;
                }
            }

            e.Accepted = result;
        }
    }
}

/*
 * Backs the comment panels by keeping an observable list of comments, a draft comment being
 * written, and commands to post, like, delete, rate and timestamp. Each server request goes
 * through HttpUtil with the login service's authenticated client. CmdRefreshCommand chooses the
 * request by ViewMode: liked comments for ProfileLikes, otherwise comments filtered by match
 * and/or user. In PopoutBrowser mode, the match id is read from the popout page's currentMatch
 * value before refreshing or posting. Setting MatchId above zero, or changing UserId, starts a
 * refresh without awaiting it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Welrenia.Avalon.Client;
using Welrenia.Avalon.Client.Extensions;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Communication.DataObject.Web;
using Prism.Commands;
using System.Linq;
using Microsoft.Web.WebView2.Core;

namespace Welrenia.Avalon.Client.View.Profile
{
    /// <summary>
    /// Closes TypedBindingProxy over this view model type.
    /// </summary>
    public class ProfileCommentViewModelBindingProxy : TypedBindingProxy<ProfileCommentViewModel>
    {
    }
    public class ProfileCommentViewModel : INotifyPropertyChanged, IMultiView
    {
        public ProfileCommentViewModel(LoginService loginService, ReplayService replayService)
        {
            this.LoginService = loginService;
            this.ReplayService = replayService;
        }

        /// <summary>
        /// Posting is allowed only when the draft's rating is above zero. Observing IsAboveZero
        /// re-evaluates this whenever the draft or its Rating changes, since both raise
        /// notifications.
        /// </summary>
        public DelegateCommand AddCommentCommand => _AddCommentCommand ?? (_AddCommentCommand = new DelegateCommand(async () => {
            await AddComment();
        }, () => CreateCommentItemModel.IsAboveZero).ObservesProperty(()=>CreateCommentItemModel.IsAboveZero));

        public ObservableCollection<ScoreboardCommentItemModel> Comments { get; } = new ObservableCollection<ScoreboardCommentItemModel>();

        public DelegateCommand<object> AddLikeCommand => _AddLikeCommand ?? (_AddLikeCommand = new DelegateCommand<object>(async (o) => {
            await CmdAddLikeCommand(o);
        }));

        public DelegateCommand AddTimestampCommand => _AddTimestampCommand ?? (_AddTimestampCommand = new DelegateCommand(async () => {
            // Enabled only while the video popout is visible, and re-checked when that property
            // changes.
            await CmdAddTimestampCommand();
        }, ()=>this.MainControlViewModel.IsVideoPopoutVisible).ObservesProperty(()=>this.MainControlViewModel.IsVideoPopoutVisible));

        public ScoreboardCommentItemModel CreateCommentItemModel
        {
            get => _CreateCommentItemModel;
            set => this.SetField(ref _CreateCommentItemModel, value);
        }

        public DelegateCommand<object> DeleteCommentCommand => _DeleteCommentCommand ?? (_DeleteCommentCommand = new DelegateCommand<object>(async (o) => {
            await CmdDeleteCommentCommand(o);
        }));

        public LoginService LoginService { get; }

        public ReplayService ReplayService { get; }

        /// <summary>
        /// Resolved from the shared current instance on each access, not stored.
        /// </summary>
        public MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;

        public int MatchId
        {
            get => _MatchId;
            set
            {
                // SetField returns false for an unchanged value, so rebinding the same match does
                // not reload. Zero or negative ids are stored but never trigger a refresh.
                if (this.SetField(ref _MatchId, value))
                {
                    if (value > 0)
                    {
                        CmdRefreshCommand().ConfigureAwait(false);
                    }
                }
            }
        }

        public DelegateCommand RefreshCommand => _RefreshCommand ?? (_RefreshCommand = new DelegateCommand(async () => {
            await CmdRefreshCommand();
        }));

        public DelegateCommand<object> SetRatingCommand => _SetRatingCommand ?? (_SetRatingCommand = new DelegateCommand<object>(async (o) => {
            await CmdSetRatingCommand(o);
        }));

        public Guid UserId
        {
            get => _UserId;
            set
            {
                // Unlike MatchId, any change, including a change back to Guid.Empty, starts a
                // refresh.
                if (this.SetField(ref _UserId, value))
                {
                    CmdRefreshCommand().ConfigureAwait(false);
                }
            }
        }

        public EProfileCommentViewMode ViewMode
        {
            get => _ViewMode;
            set => this.SetField(ref _ViewMode, value);
        }

        private ScoreboardCommentItemModel _CreateCommentItemModel = new ScoreboardCommentItemModel();

        private DelegateCommand _AddCommentCommand;

        private DelegateCommand<object> _AddLikeCommand;

        private DelegateCommand _AddTimestampCommand;

        private DelegateCommand<object> _DeleteCommentCommand;

        private int _MatchId;

        private DelegateCommand _RefreshCommand;

        private DelegateCommand<object> _SetRatingCommand;

        private Guid _UserId;

        private EProfileCommentViewMode _ViewMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task CmdAddLikeCommand(object obj)
        {
            try
            {
                if (obj is ScoreboardCommentItemModel comment)
                {
                    using var cl = LoginService.GetDefaultWebAuthClient();
                    // The like state and count are flipped locally before the request so the view
                    // updates at once; a comment at 5 likes shows 6 when liked and 5 again when
                    // unliked. If the request throws, the exception is swallowed and the local
                    // values stay flipped.
                    bool isLiked = comment.IsLiked = !comment.IsLiked;
                    if (isLiked)
                    {
                        comment.LikeCount++;
                        await HttpUtil.Request<AddCommentLikeResponse>(
                            cl,
                            new AddCommentLike()
                            {
                                CommentId = comment.CommentId
                            });
                    }
                    else
                    {
                        comment.LikeCount--;
                        await HttpUtil.Request<RemoveCommentLikeResponse>(
                            cl,
                            new RemoveCommentLike()
                            {
                                CommentId = comment.CommentId
                            });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public async Task CmdAddTimestampCommand()
        {
            await ReplayService.AddTimestamp(CreateCommentItemModel);
        }

        public async Task CmdDeleteCommentCommand(object obj)
        {
            if (obj is ScoreboardCommentItemModel comment)
            {
                var data = await HttpUtil.Request<DeleteCommentResponse>(
                    LoginService.GetDefaultWebAuthClient(),
                    new DeleteComment()
                    {
                        CommentId = comment.CommentId
                    });
                // The list is reloaded only when the server reports success; a null response
                // leaves it unchanged.
                if (data != null && data.Success)
                {
                    await CmdRefreshCommand();
                }
            }
        }

        public async Task CmdSetRatingCommand(object obj)
        {
            // The parameter is parsed from its text, so a CommandParameter of "3" sets the draft
            // rating to 3. That raises the IsAbove flags and can enable posting. Non-numeric input
            // is ignored.
            if (int.TryParse(obj.ToString(), out int rating))
            {
                this.CreateCommentItemModel.Rating = rating;
            }
        }

        public async Task CmdRefreshCommand()
        {
            if (this.ViewMode == EProfileCommentViewMode.ProfileLikes)
            {
                var req = new ListLikedComments();
                // An empty UserId leaves the request unfiltered by user. Liked comments keep the
                // server's order.
                if (UserId != Guid.Empty)
                {
                    req.UserId = UserId;
                }
                var data = await HttpUtil.Request<ListLikedCommentsResponse>(LoginService.GetDefaultWebAuthClient(), req);

                this.Comments.Clear();
                if (data?.Comments != null)
                {
                    foreach (var comment in data.Comments)
                    {
                        this.Comments.Add(new ScoreboardCommentItemModel()
                        {
                            CommentId = comment.CommentUuid,
                            CreatedDate = comment.CreatedAt,
                            Description = comment.Description,
                            Rating = comment.Rating,
                            UserId = comment.UserId,
                            LikeCount = comment.LikesCount,
                            IsLiked = comment.IsLiked,
                            MatchId = comment.MatchId
                        });
                    }
                }
            }
            else
            {
                // In PopoutBrowser mode, sync the currently visible match with the popup's own match identifier
                await CheckBrowserMatchId();

                // If CheckBrowserMatchId changed MatchId to a positive value, its setter has also
                // started a separate refresh alongside this one.
                ListComments listComments = new ListComments();
                if (MatchId > 0)
                {
                    listComments.MatchId = MatchId;
                }
                if (UserId != Guid.Empty)
                {
                    listComments.UserId = UserId;
                }

                // With neither filter set there is nothing to request, and the existing Comments
                // are kept rather than cleared.
                if (listComments.MatchId == null && listComments.UserId == null)
                {
                    return;
                }

                var data = await HttpUtil.Request<ListCommentsResponse>(LoginService.GetDefaultWebAuthClient(), listComments);

                this.Comments.Clear();
                if (data?.Comments != null)
                {
                    // Sorted newest first by creation time before being wrapped as item models.
                    foreach (var comment in data.Comments.OrderByDescending(o => o.CreatedAt))
                    {
                        this.Comments.Add(new ScoreboardCommentItemModel()
                        {
                            CommentId = comment.CommentUuid,
                            CreatedDate = comment.CreatedAt,
                            Description = comment.Description,
                            Rating = comment.Rating,
                            LikeCount = comment.LikesCount,
                            UserId = comment.UserId,
                            MatchId = comment.MatchId,
                            IsLiked = comment.IsLiked
                        });
                    }
                }
            }
        }

        public async Task AddComment()
        {
            await CheckBrowserMatchId();
            if (MatchId == 0) return; // Prevent writing unwanted comments to match 0

            var comment = CreateCommentItemModel;
            // The draft is captured and replaced before the request, so the input resets
            // immediately. The fresh draft has rating 0, which disables AddCommentCommand until a
            // new rating is chosen. The captured draft is not put back if posting fails.
            CreateCommentItemModel = new ScoreboardCommentItemModel();

            var data = await HttpUtil.Request<CreateCommentResponse>(LoginService.GetDefaultWebAuthClient(), new CreateComment()
            {
                MatchId = this.MatchId,
                Rating = comment.Rating,
                Description = comment.Description
            });
            if (data != null && data.Success)
            {
                await CmdRefreshCommand();
            }
        }

        private async Task CheckBrowserMatchId()
        {
            if (this.ViewMode == EProfileCommentViewMode.PopoutBrowser)
            {
                if (MainControlViewModel?.View?.PopoutWebBrowser?.CoreWebView2 != null)
                {
                    // A result that does not parse as an integer gives 0, which is still assigned.
                    // A popout without a readable currentMatch therefore sets MatchId to 0, and
                    // AddComment then stops.
                    int.TryParse(await MainControlViewModel.View.PopoutWebBrowser.CoreWebView2.ExecuteScriptAsync("currentMatch"), out int currentMatchInBrowser);
                    MatchId = currentMatchInBrowser;
                }
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false with no notification; the MatchId and UserId setters rely
            // on this to skip reloads.
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}

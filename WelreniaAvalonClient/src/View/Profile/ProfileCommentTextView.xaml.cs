/*
 * Renders a comment's description as a read-only flow document in which bracketed timestamps such
 * as [8:24] become clickable links, and wires each click to seek the popout video player. Whenever
 * the Comment dependency property changes, the callback rebuilds the document through
 * DisplayComment. It also supplies a click handler that, when needed, asks the profile view model
 * to load the comment's match, polls the page until the player reports ready, and then sets the
 * playback position and starts playback. ParseTimestampToSeconds turns link text into seconds, and
 * FormatTime turns seconds back into text.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Welrenia.Avalon.Client.View.Profile
{
    /// <summary>
    /// Interaction logic for ProfileCommentTextView.xaml
    /// </summary>
    public partial class ProfileCommentTextView : UserControl
    {
        // 1. Dependency Property to bind from XAML
        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.Register("Comment", typeof(ScoreboardCommentItemModel), typeof(ProfileCommentTextView), new PropertyMetadata(null, PropertyChangedCallback));

        public ScoreboardCommentItemModel Comment
        {
            get => (ScoreboardCommentItemModel)GetValue(CommentProperty);
            set => SetValue(CommentProperty, value);
        }

        public ProfileCommentTextView()
        {
            InitializeComponent();
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ProfileCommentTextView view)
            {
                // Wire Media Seek Logic locally:
                view.DisplayComment(view.Comment, async (time) =>
                {
                    try
                    {
                        // Fifteen-second limit. Only the ready-polling loop in LoadYoutubeMatch
                        // checks it, so the script calls and the fixed delays are not bounded by
                        // it.
                        using var cts = new System.Threading.CancellationTokenSource(15000);

                        var mainModel = MainControlViewModel.CurrentMainControlViewModel;
                        var webBrowser = mainModel.View.PopoutWebBrowser;
                        var profileViewModel = mainModel.View?.ProfileView?.Model;

                        if (mainModel.IsVideoPopoutVisible)
                        {
                            // Reads the page's timestampDict global as JSON. Its values are
                            // compared with the comment's MatchId to tell whether that match is
                            // already loaded in the popout. A blank result skips both loading and
                            // seeking.
                            string timestampDictStr = await webBrowser.CoreWebView2.ExecuteScriptAsync("timestampDict");
                            if (!string.IsNullOrWhiteSpace(timestampDictStr))
                            {
                                var dictGeneric = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, int>>(timestampDictStr, Welrenia.Avalon.Client.Config.ConfigManager.IgnoreSerializerErrorSettings);
                                // A null dictionary counts as no match, so the match is loaded
                                // before seeking.
                                bool containsMatch = dictGeneric?.ContainsValue(view.Comment.MatchId) ?? false;

                                if (!containsMatch)
                                {
                                    await LoadYoutubeMatch(profileViewModel, view, webBrowser, cts);
                                }

                                await SeekAndPlay(webBrowser, time);
                            }
                        }
                        else
                        {
                            // With the popout hidden, the match is always loaded before seeking.
                            await LoadYoutubeMatch(profileViewModel, view, webBrowser, cts);
                            await SeekAndPlay(webBrowser, time);
                        }
                    }
                    catch (Exception) { } // Silent exception
                });
            }
        }

        /// <summary>
        /// Skips the load request when no profile view model is available, but still waits for the
        /// player. It waits 300 ms, then polls player.ready every 300 ms until the script result is
        /// the text true, the browser core is gone, or the token source has timed out. It then
        /// pauses another 300 ms before returning.
        /// </summary>
        private static async System.Threading.Tasks.Task LoadYoutubeMatch(ProfileViewModel profileViewModel, ProfileCommentTextView view, Microsoft.Web.WebView2.Wpf.WebView2 webBrowser, System.Threading.CancellationTokenSource cts)
        {
            if (profileViewModel != null)
            {
                await profileViewModel.CmdLoadTwitchReplayMatchIdCommand(view.Comment.MatchId);
            }

            await System.Threading.Tasks.Task.Delay(300);

            while (webBrowser?.CoreWebView2 != null && (await webBrowser.CoreWebView2.ExecuteScriptAsync("player.ready") != "true") && !cts.IsCancellationRequested)
            {
                await System.Threading.Tasks.Task.Delay(300);
            }

            await System.Threading.Tasks.Task.Delay(300);
        }

        /// <summary>
        /// Sets the player's currentTime to the given seconds and starts playback, and does nothing
        /// when the browser core is not initialised. For [8:24] the script sent is
        /// player.currentTime = 504.
        /// </summary>
        private static async System.Threading.Tasks.Task SeekAndPlay(Microsoft.Web.WebView2.Wpf.WebView2 webBrowser, double time)
        {
            if (webBrowser?.CoreWebView2 != null)
            {
                await webBrowser.CoreWebView2.ExecuteScriptAsync($"player.currentTime = {time}");
                await webBrowser.CoreWebView2.ExecuteScriptAsync("player.play()");
            }
        }

        /// <summary>
        /// Public API entry point to explicitly set up text layout and timestamp parsing seamlessly.
        /// </summary>
        public void DisplayComment(ScoreboardCommentItemModel comment, Action<double> onTimestampClicked)
        {
            // A null comment and a whitespace-only description both get an empty document, which
            // replaces any previously shown text.
            var text = comment?.Description;
            if (string.IsNullOrWhiteSpace(text))
            {
                DocumentReader.Document = new FlowDocument(new Paragraph(new Run("")));
                return;
            }

            var doc = new FlowDocument();
            var paragraph = new Paragraph
            {
                Margin = new Thickness(0, 4, 0, 8),
                LineHeight = 1.4
            };

            // Matches formats like [00:00], [00:00:00], [0:00], [8:24]
            var regex = new Regex(@"\[(\d{1,2}:\d{2}(:\d{2})?)\]", RegexOptions.Compiled);
            // Hours or minutes may have one or two digits, so [1:2] and [123:45] are not matched
            // and stay plain text. Group 1 holds the time without its brackets.
            var matches = regex.Matches(text);
            // lastIndex marks the end of the text already emitted. Each match first emits the gap
            // before it, then its link.
            int lastIndex = 0;

            foreach (Match match in matches)
            {
                // Add plain text before this timestamp (natively preserves \n)
                if (match.Index > lastIndex)
                {
                    paragraph.Inlines.Add(new Run(text.Substring(lastIndex, match.Index - lastIndex)));
                }

                string timeStr = match.Groups[1].Value;
                // Computed once here and captured by the click handler; for 1:02:03 this is 3723.
                double seconds = ParseTimestampToSeconds(timeStr);

                var hyperlink = new Hyperlink(new Run($"[{timeStr}]"))
                {
                    Foreground = new SolidColorBrush(Colors.LightGreen),
                    TextDecorations = null, // Built-in underline blue option removed!
                    Cursor = System.Windows.Input.Cursors.Hand
                };

                hyperlink.Click += (sender, e) => onTimestampClicked?.Invoke(seconds);

                paragraph.Inlines.Add(hyperlink);
                lastIndex = match.Index + match.Length;
            }

            // Add trailing plain text after final timestamp
            if (lastIndex < text.Length)
            {
                paragraph.Inlines.Add(new Run(text.Substring(lastIndex)));
            }

            // Unlikely empty block fallback
            if (paragraph.Inlines.Count == 0)
            {
                paragraph.Inlines.Add(new Run(text));
            }

            doc.Blocks.Add(paragraph);
            DocumentReader.Document = doc;
        }

        /// <summary>
        /// Splits on colons and combines the parts: h:m:s gives h*3600+m*60+s, m:s gives m*60+s,
        /// and a single part is taken as seconds. Null input, more than three parts, or any part
        /// that int.Parse rejects yields 0. For example, 8:24 gives 504.
        /// </summary>
        public static double ParseTimestampToSeconds(string timeStr)
        {
            try
            {
                var parts = timeStr.Split(':').Select(int.Parse).ToArray();
                return parts.Length switch
                {
                    3 => parts[0] * 3600 + parts[1] * 60 + parts[2],
                    2 => parts[0] * 60 + parts[1],
                    1 => parts[0],
                    _ => 0
                };
            }
            catch { return 0; }
        }

        /// <summary>
        /// Hours appear only when nonzero, minutes and seconds are padded to two digits, and
        /// fractions are truncated. 3723 gives 1:02:03, and 504 gives 08:24.
        /// </summary>
        public static string FormatTime(double seconds)
        {
            int h = (int)(seconds / 3600);
            int m = (int)((seconds % 3600) / 60);
            int s = (int)(seconds % 60);
            return h > 0 ? $"{h}:{m:D2}:{s:D2}" : $"{m:D2}:{s:D2}";
        }
    }
}

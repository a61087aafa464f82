using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Welrenia.Avalon.Client.View.Draft
{
    /// <summary>
    /// The coin of the coin-flip turn. DraftViewModel flips it before it submits the turn.
    /// </summary>
    public partial class Content3DView : UserControl
    {
        public Content3DView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Turns the content about its vertical axis a few times; the task ends when it stops.
        /// </summary>
        public Task CmdRotateContentCommand()
        {
            var done = new TaskCompletionSource<bool>();
            var flip = new DoubleAnimation(1, -1, TimeSpan.FromMilliseconds(150))
            {
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(5)
            };
            flip.Completed += (_, _) => done.TrySetResult(true);
            FlipTransform.BeginAnimation(ScaleTransform.ScaleXProperty, flip);
            return done.Task;
        }
    }
}

/*
 * Bindable model of one comment, used both for displayed comments and for the draft being written.
 * Every stored property notifies on change through SetField. Rating also raises the five derived
 * IsAbove flags, which have no backing fields and would otherwise not refresh in bindings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Profile
{
    public class ScoreboardCommentItemModel : INotifyPropertyChanged
    {
        public Guid CommentId
        {
            get => _CommentId;
            set => this.SetField(ref _CommentId, value);
        }

        public DateTimeOffset CreatedDate
        {
            get => _CreatedDate;
            set => this.SetField(ref _CreatedDate, value);
        }

        public string Description
        {
            get => _Description;
            set => this.SetField(ref _Description, value);
        }

        /// <summary>
        /// Threshold flags derived from Rating. A rating of 3 makes IsAboveZero, IsAboveOne and
        /// IsAboveTwo true, and the other two false.
        /// </summary>
        public bool IsAboveFour => Rating > 4;

        public bool IsAboveOne => Rating > 1;

        public bool IsAboveThree => Rating > 3;

        public bool IsAboveTwo => Rating > 2;

        public bool IsAboveZero => Rating > 0;

        public bool IsLiked
        {
            get => _IsLiked;
            set => this.SetField(ref _IsLiked, value);
        }

        /// <summary>
        /// Besides being set from server data, this is raised and lowered locally by the like
        /// command.
        /// </summary>
        public int LikeCount
        {
            get => _LikeCount;
            set => this.SetField(ref _LikeCount, value);
        }

        public int MatchId
        {
            get => _MatchId;
            set => this.SetField(ref _MatchId, value);
        }

        public int Rating
        {
            get => _Rating;
            set
            {
                // The flags are re-announced only when Rating actually changes; assigning the same
                // value raises nothing.
                if (this.SetField(ref _Rating, value))
                {
                    this.OnPropertyChanged(nameof(IsAboveZero));
                    this.OnPropertyChanged(nameof(IsAboveOne));
                    this.OnPropertyChanged(nameof(IsAboveTwo));
                    this.OnPropertyChanged(nameof(IsAboveThree));
                    this.OnPropertyChanged(nameof(IsAboveFour));
                }
            }
        }

        public Guid UserId
        {
            get => _UserId;
            set => this.SetField(ref _UserId, value);
        }

        private Guid _CommentId;
        private DateTimeOffset _CreatedDate;
        private string _Description;
        private bool _IsLiked;
        private int _LikeCount;
        private int _MatchId;
        private int _Rating;
        private Guid _UserId;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so Guid and DateTimeOffset compare by value and strings by
            // content.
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

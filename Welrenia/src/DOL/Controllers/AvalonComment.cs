/*
 * Plain data for one comment on a match: its id, author, integer rating, text, like count,
 * creation time and a liked flag, with no behavior.
 */
using System;
using RalvoZa;
using System.Net.Http;

namespace DOL.Controllers
{
    public class AvalonComment : IComment
    {
        public int MatchId { get; set; }
        public Guid CommentUuid { get; set; }
        public Guid UserId { get; set; }
        public int Rating { get; set; }
        public string Description { get; set; }
        public int LikesCount { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public bool IsLiked { get; set; }
    }
}

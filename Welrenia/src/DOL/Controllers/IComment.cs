/*
 * Contract for a rated comment on a match, tying a comment id and a user id to text and a creation
 * time.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DOL.Controllers;


public interface IComment
{
    public int MatchId { get; set; }
    public Guid CommentUuid { get; set; }
    public Guid UserId { get; set; }
    public int Rating { get; set; }
    public string Description { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
}

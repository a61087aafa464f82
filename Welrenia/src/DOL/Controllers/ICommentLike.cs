/*
 * Contract for a like on a comment: the liking user and when.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DOL.Controllers;

public interface ICommentLike
{
    public Guid UserId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
}

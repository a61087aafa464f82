using System;
using Welrenia.Avalon.Communication.DataObject.Interfaces.Account;
using Welrenia.Avalon.Communication.Process.Controller.Service;
using Welrenia.Avalon.Communication.Process.Controller;
using RalvoZa;
using Core.Database.Tables;
using System.Net.Http;
using Welrenia.Avalon.Communication.DataObject.DTO.Model;
using Welrenia.Avalon.Communication.DataObject.DTO.Ranking;
using Welrenia.Avalon.Communication.DataObject.DTO.User;
using Welrenia.Avalon.Tournaments.TournamentService;
using DOL.Records;

namespace DOL.Controllers
{
    /// <summary>
    /// Comment on a match. IsLiked is per viewer, so the same comment can carry different values
    /// for different users.
    /// </summary>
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

/*
 * Reply listing observable games, together with a success flag and a FilterId. Each ObserverGame
 * records its title, region, arena and instance ids, plus the user ids of its observers and of
 * both teams.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Welrenia.Avalon.Communication.DataObject.Interfaces;

namespace Welrenia.Avalon.Communication.DataObject.DTO.AvalonTest
{
    public class ObserverLoginCharacter
    {
        public string Account { get; set; }
        public string Name { get; set; }
        public DateTime LastPlayed { get; set; }
    }

    [DataContract]
    public class GetAvailableObserverGamesResponse : IResponse, IHasSuccess
    {
        [DataMember]
        public List<ObserverGame> ObserverGames { get; set; }

        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public Guid FilterId { get; set; }
    }


    public class ObserverGame : IObserverGame
    {
        public string GameTitle { get; set; }

        public ushort ArenaInstanceId { get; set; }

        public string RegionName { get; set; }

        public Guid ArenaId { get; set; }

        /// <summary>
        /// All three id collections start as empty lists. A fresh ObserverGame can therefore be
        /// enumerated without null checks until a setter assigns null.
        /// </summary>
        public IEnumerable<Guid> ObserverIds { get; set; } = new List<Guid>();

        public IEnumerable<Guid> PrimaryTeamUsers { get; set; } = new List<Guid>();

        public IEnumerable<Guid> SecondaryTeamUsers { get; set; } = new List<Guid>();
    }
}

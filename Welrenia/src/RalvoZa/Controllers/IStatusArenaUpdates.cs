/*
 * Contract for one player's live arena status update, keyed by UserId; most fields are nullable
 * and may be null. Health and PetHealth are bytes, which limits them to 0–255.
 */
using Welrenia.Avalon.Communication.DataObject.Web;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace RalvoZa.Controllers
{
    public interface IStatusArenaUpdates
    {
        List<StatusSkill> Abilities { get; set; }
        string CharacterClass { get; set; }
        List<StatusEffect> Effects { get; set; }
        byte? Health { get; set; }
        Guid? OverlayObserveId { get; set; }
        byte? PetHealth { get; set; }
        EOverlayPlayerStatus? PlayerStatus { get; set; }
        int? TeamId { get; set; }
        Guid UserId { get; set; }
    }
}

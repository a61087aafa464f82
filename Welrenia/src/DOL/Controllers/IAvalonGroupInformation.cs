/*
 * Contract for a group: read-only size, leader, pending and member ids, plus a settable group id.
 */
using System;
using System.Collections.Generic;

namespace DOL.Controllers;

public interface IAvalonGroupInformation
{
    public int GroupSize { get; }
    public Guid LeaderId { get; }
    public List<Guid> PendingIds { get; }
    public List<Guid> UserIds { get; }
    public Guid GroupId { get; set; }
}

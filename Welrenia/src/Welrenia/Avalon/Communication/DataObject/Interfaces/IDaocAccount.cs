/*
 * Extends IApiDaocLinkedAccount with an internal id and optional creation and modification times.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IDaocAccount : IApiDaocLinkedAccount
{
    public DateTimeOffset? DateCreated { get; set; }
    public DateTimeOffset? DateModified { get; set; }
    public Guid InternalId { get; set; }
}

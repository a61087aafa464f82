/*
 * Contract for a group with an id, a display name and a password.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IGroup
{
    public Guid GroupId { get; set; }
    public string DisplayName { get; set; }
    public string Password { get; set; }
}

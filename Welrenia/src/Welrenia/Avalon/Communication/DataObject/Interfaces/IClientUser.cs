/*
 * Contract for a client user's login and display data, keyed by UserId.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IClientUser
{
    public string DisplayName { get; set; }
    public string Password { get; set; }
    public string ProfileImage { get; set; }
    public Guid UserId { get; set; }
    public string Username { get; set; }
}

/*
 * Contracts for user profiles: IAvalonUserEditable groups name, description, image and arena
 * nickname, and IAvalonUser adds status, id, last login and an accent color held as a long.
 */
using Newtonsoft.Json;
using System;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IAvalonUserEditable
{
    public string Description { get; set; }
    public string Name { get; set; }
    public string ProfileImage { get; set; }
    public string ArenaNickname { get; set; }
}

public interface IAvalonUser : IAvalonUserEditable
{
    public string Status { get; set; }
    public Guid UserId { get; set; }
    public DateTimeOffset LastLogin { get; set; }
    public long AccentColor { get; set; }
}

/*
 * Contract for a named macro with an optional id.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IMacroSequence
{
    public Guid? MacroId { get; set; }
    public string Name { get; set; }
}

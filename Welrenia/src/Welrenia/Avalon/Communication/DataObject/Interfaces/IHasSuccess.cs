/*
 * Contract for results that report success through one flag.
 */
namespace Welrenia.Avalon.Communication.DataObject.Interfaces;

public interface IHasSuccess
{
    public bool Success { get; set; }
}

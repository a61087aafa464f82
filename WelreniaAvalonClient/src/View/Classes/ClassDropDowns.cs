/*
 * Search filter choices for class type and realm, each with an Any option.
 */
namespace Welrenia.Avalon.Client.View.Classes;

public enum EClassTypeSearch
{
    Any,
    Heavy,
    Light_Tank,
    Hybrid,
    Caster,
    Support
}

public enum EClassRealmSearch
{
    /// <summary>
    /// Numbering starts at 1, so Midgard is 2, Hibernia 3 and Any 4.
    /// </summary>
    Albion = 1,
    Midgard,
    Hibernia,
    Any
}

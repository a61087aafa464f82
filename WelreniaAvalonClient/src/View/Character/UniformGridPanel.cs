using System.Windows.Controls.Primitives;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// Uniform grid base of the character views' panels.
/// </summary>
public class UniformGridPanel : UniformGrid
{
}

/*
 * Subclasses UniformGridPanel with an empty child-size-change override, so base handling never
 * runs.
 */
using System.Windows;

namespace Welrenia.Avalon.Client.View.Character;


public class StaticSizeUniformGrid : UniformGridPanel
{
    protected override void OnChildDesiredSizeChanged(UIElement child)
    {
    }
}

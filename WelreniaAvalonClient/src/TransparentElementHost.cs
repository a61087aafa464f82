/*
 * Subclasses the Windows Forms ElementHost under its own type name without adding members.
 */
using System.Windows.Forms.Integration;

namespace Welrenia.Avalon.Client;

public class TransparentElementHost : ElementHost
{ }

/*
 * Docking choices: none, one of the four edges, or fill.
 */
using System.Windows.Controls;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Docking styles
    /// </summary>
    public enum DockStyle
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
        Fill
    }
}

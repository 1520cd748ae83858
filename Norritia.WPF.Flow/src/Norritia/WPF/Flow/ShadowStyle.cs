using System.Windows;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Position of shadow
    /// </summary>
    public enum ShadowStyle
    {
        /// <summary>
        /// None is the zero default, so no shadow unless set.
        /// </summary>
        None,
        RightBottom,
        RightTop,
        LeftTop,
        LeftBottom
    }
}

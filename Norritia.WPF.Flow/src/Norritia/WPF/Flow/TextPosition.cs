using System.Windows;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Text position
    /// </summary>
    public enum TextPosition
    {
        /// <summary>
        /// Left top corner
        /// </summary>
        LeftTop,
        /// <summary>
        /// Middle left
        /// </summary>
        LeftMiddle,
        /// <summary>
        /// Bottom Left corner
        /// </summary>
        LeftBottom,
        /// <summary>
        /// Top right corner
        /// </summary>
        RightTop,
        /// <summary>
        /// Right center
        /// </summary>
        RightMiddle,
        /// <summary>
        /// Bottom right corner
        /// </summary>
        RightBottom,
        /// <summary>
        /// Top center
        /// </summary>
        CenterTop,
        /// <summary>
        /// Center middle
        /// </summary>
        CenterMiddle,
        /// <summary>
        /// Bottom center
        /// </summary>
        CenterBottom,
        /// <summary>
        /// Middle, outside the node on its right
        /// </summary>
        MarginRight,
    }
}

using System.Windows;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Background mode of a control
    /// </summary>
    public enum BackMode
    {
        /// <summary>
        /// Transparent back ground. Items are drawn above
        /// </summary>
        Transparent,
        /// <summary>
        /// Opaque background. Items are drawn below.
        /// </summary>
        Opaque
    }
}

using System.Windows;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Base interface for Sizeable items
    /// </summary>
    public interface ISizeable
    {
        /// <summary>
        /// Determine if item is Xsizeable
        /// </summary>
        bool IsXSizeable { get; set; }
        /// <summary>
        /// Determine if item is Ysizeable
        /// </summary>
        bool IsYSizeable { get; set; }
        /// <summary>
        /// Get or Set the value of size
        /// </summary>
        Size Size { get; set; }
    }
}

using System.Windows;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Base interface for items that can be moved
    /// </summary>
    public interface IMoveable
    {
        
        /// <summary>
        /// Determine if item is Xmoveable
        /// </summary>
        bool IsXMoveable { get; set; }
        
        /// <summary>
        /// Determine if item is Ymoveable
        /// </summary>
        bool IsYMoveable { get; set; }
        
        /// <summary>
        /// The Position of item
        /// </summary>
        Point Location { get; set; }
    }
}

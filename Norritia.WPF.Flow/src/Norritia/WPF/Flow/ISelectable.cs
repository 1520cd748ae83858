using System.Windows;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Base interface for Selectable items that can be selected and store a selection state
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// Get or Set the value of selection state
        /// </summary>
        bool IsSelected { get; set; }
        /// <summary>
        /// Determine if item is selectable or not
        /// </summary>
        bool IsSelectable { get; set; }
    }
}

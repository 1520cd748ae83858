using System;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Type of item sets
    /// </summary>
    public enum ItemSet
    {
        Items,
        Nodes,
        Links,
        Captions,
        /// <summary>
        /// The Selectable sets follow Items, Nodes, Links and Captions in the same order.
        /// </summary>
        SelectableItems,
        SelectableNodes,
        SelectableLinks,
        SelectableCaptions
    }
}

using System;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Type of action on diagram
    /// </summary>
    public enum Action
    {
        /// <summary>
        /// Delete selection
        /// </summary>
        DeleteSel = -1,
        /// <summary>
        /// Destination of a link has changed
        /// </summary>
        Dst = -2,
        /// <summary>
        /// Item layout has changed
        /// </summary>
        ItemLayout = -3,
        /// <summary>
        /// A caption has been added
        /// </summary>
        CaptionAdd = -4,
        /// <summary>
        /// A caption has been removed
        /// </summary>
        CaptionRemove = -5,
        /// <summary>
        /// A text has been edited in Place
        /// </summary>
        InPlaceTextEdition = -6,
        /// <summary>
        /// Line Style of a link has changed
        /// </summary>
        LineStyle = -7,
        /// <summary>
        /// A link has been added
        /// </summary>
        LinkAdd = -8,
        /// <summary>
        /// A link has been removed
        /// </summary>
        LinkRemove = -9,
        /// <summary>
        /// A link has been stretched
        /// </summary>
        LinkStretch = -10,
        /// <summary>
        /// A node has been added
        /// </summary>
        NodeAdd = -11,
        /// <summary>
        /// A node has been Removed
        /// </summary>
        NodeRemove = -12,
        /// <summary>
        /// A node has been Rotated
        /// </summary>
        NodeRotate = -13,
        /// <summary>
        /// No selection
        /// </summary>
        None = -14,
        /// <summary>
        /// Origin of a link has changed
        /// </summary>
        Org = -15,
        /// <summary>
        /// Parent of a item has changed
        /// </summary>
        Owner = -16,
        /// <summary>
        /// The index of a pin for the destination has changed
        /// </summary>
        PinDstIndex = -17,
        /// <summary>
        /// The index of a pin for the origin has changed
        /// </summary>
        PinOrgIndex = -18,
        /// <summary>
        /// Points used by link have been modified
        /// </summary>
        Points = -19,
        /// <summary>
        /// The link has been reversed
        /// </summary>
        Reverse = -20,
        /// <summary>
        /// The Z deep of a node has been modified
        /// </summary>
        ZOrder = -21,
        /// <summary>
        /// Items have been pasted. It is positive because TaskManager.BeginAction refuses
        /// negative codes.
        /// </summary>
        Paste = 1
    }
}

using System;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Delegate for ToolTip content provider delegate
    /// </summary>
    /// <param name="tag">User data</param>
    public delegate void ToolTipContentProviderDelegate(object tag);
}

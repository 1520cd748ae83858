/*
 * Routed event arguments for the given routed event that also keep the sender object passed to the
 * constructor.
 */
using System.Windows;

namespace Adorners
{
    internal class RoutedValueEventArgs : System.Windows.RoutedEventArgs
    {
        #region [Fields]
        private readonly object sender;
        #endregion

        #region [Constructor]
        internal RoutedValueEventArgs(RoutedEvent routedEvent, object sender)
            : base(routedEvent)
        {
            this.sender = sender;
        }
        #endregion
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace Adorners
{
    /// <summary>
    /// The click-to-edit delay: the in-place edit that a double click asks for starts once the
    /// timer has ticked.
    /// </summary>
    internal class AutoScrollTimer
    {
        #region [Fields]
        private DispatcherTimer timer;
        private Norritia.WPF.Flow.ContentItem contentItem;
        private InPlaceTextboxAdorner textboxAdorner;
        private Norritia.WPF.Flow.AddFlow flow;
        #endregion

        /// <summary>
        /// Creates the timer with a 510 ms interval but does not start it. Ticks go through a
        /// TimerState that holds the flow and this owner.
        /// </summary>
        internal AutoScrollTimer(Norritia.WPF.Flow.AddFlow flow)
        {
            TimerState state = new TimerState();
            state.flow = flow;
            state.owner = this;
            this.flow = state.flow;
            this.timer = new DispatcherTimer();
            this.timer.Interval = System.TimeSpan.FromMilliseconds(510d);
            this.timer.Tick += new System.EventHandler(state.OnTick);
        }

        /// <summary>
        /// Starts the delay for the item (a double click on it); a new start replaces the pending
        /// item and restarts the delay.
        /// </summary>
        internal void Start(Norritia.WPF.Flow.ContentItem item)
        {
            this.timer.Stop();
            this.contentItem = item;
            this.timer.Start();
        }

        private sealed class TimerState
        {
            public Norritia.WPF.Flow.AddFlow flow;
            public AutoScrollTimer owner;

            /// <summary>
            /// The click-to-edit delay has elapsed: the timer is stopped, so it fires once, and
            /// the in-place edit starts if the item is still editable.
            /// </summary>
            public void OnTick(object sender, System.EventArgs e)
            {
                this.owner.timer.Stop();
                Norritia.WPF.Flow.ContentItem item = this.owner.contentItem;
                if (item != null)
                {
                    if (item.IsEditable)
                    {
                        item.BeginEdit();
                    }
                }
            }
        }
    }
}

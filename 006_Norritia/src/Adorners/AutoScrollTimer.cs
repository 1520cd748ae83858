using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace Adorners
{
    internal partial class AutoScrollTimer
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
        internal AutoScrollTimer(Norritia.WPF.Flow.AddFlow f)
        {
            TimerState state = new TimerState();
            state.flow = f;
            state.owner = this;
            this.flow = state.flow;
            this.timer = new DispatcherTimer();
            this.timer.Interval = System.TimeSpan.FromMilliseconds(510d);
            this.timer.Tick += new System.EventHandler(state.OnTick);
        }

        private sealed partial class TimerState
        {
            public Norritia.WPF.Flow.AddFlow flow;
            public AutoScrollTimer owner;
        }
    }
}

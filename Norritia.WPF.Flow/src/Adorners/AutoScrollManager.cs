using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Norritia.WPF.Flow;

namespace Adorners
{
    /// <summary>
    /// Scrolls the control while a drag goes on outside its viewport. It has three operations:
    /// start (TryStart), step (ScrollStep) and stop (Stop).
    /// </summary>
    internal class AutoScrollManager
    {
        #region [Fields]
        /// <summary>
        /// The first tick waits 300 ms and the later ones 50 ms.
        /// </summary>
        private static readonly int[] timerDelay = { 300, 50 };
        private DispatcherTimer timer = new DispatcherTimer();
        private EventHandler tick;
        private int timerCounter;
        private int horizontalDirection;
        private int verticalDirection;
        /// <summary>
        /// Half the system icon size, in screen pixels.
        /// </summary>
        private Size step = new Size(SystemParameters.IconWidth / 2, SystemParameters.IconHeight / 2);
        /// <summary>
        /// Scroll done since auto-scroll began, in diagram units.
        /// </summary>
        private Point offset;
        #endregion

        internal AutoScrollManager()
        {
        }

        /// <summary>
        /// Returns true while the pointer is outside the viewport on a side that can scroll; the
        /// caller then leaves the work to tick. The first such call attaches tick, starts the
        /// timer and resets the accumulated offset. Once the pointer is back inside, or when there
        /// is no scroll viewer, the timer is stopped and false is returned, so the caller acts
        /// directly.
        /// </summary>
        internal bool TryStart(AddFlow addFlow, EventHandler tick)
        {
            if (addFlow.ScrollOwner == null || addFlow.ViewportWidth <= 0 || addFlow.ViewportHeight <= 0)
            {
                this.Stop();
                return false;
            }
            // The control is scaled and scrolled inside its scroll viewer, so the viewport is
            // measured on the scroll viewer.
            Point mousePosition = Mouse.GetPosition(addFlow.ScrollOwner);
            this.horizontalDirection = 0;
            this.verticalDirection = 0;
            if (mousePosition.X > addFlow.ViewportWidth)
            {
                this.horizontalDirection = 1;
            }
            else if (mousePosition.X < 0 && addFlow.HorizontalOffset > 0)
            {
                this.horizontalDirection = -1;
            }
            if (mousePosition.Y > addFlow.ViewportHeight)
            {
                this.verticalDirection = 1;
            }
            else if (mousePosition.Y < 0 && addFlow.VerticalOffset > 0)
            {
                this.verticalDirection = -1;
            }
            if (this.horizontalDirection == 0 && this.verticalDirection == 0)
            {
                this.Stop();
                return false;
            }
            // The handler is attached only when the timer is not running, so repeated calls
            // during one drag do not stack Tick handlers.
            if (!this.timer.IsEnabled)
            {
                this.tick = tick;
                this.timer.Tick += this.tick;
                this.timerCounter = 1;
                this.offset = new Point(0, 0);
                this.timer.Interval = TimeSpan.FromMilliseconds(timerDelay[0]);
                this.timer.Start();
            }
            return true;
        }

        /// <summary>
        /// Scrolls one step in the current directions and returns the offset accumulated since
        /// auto-scroll began, in diagram units (screen pixels divided by Zoom). With snapToGrid and
        /// GridSnap the step is a whole number of grid cells, at least one. Once the left button
        /// is up, the timer is stopped and nothing more is scrolled.
        /// </summary>
        internal Point ScrollStep(AddFlow addFlow, bool snapToGrid)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.Stop();
                return this.offset;
            }
            if (this.timerCounter < timerDelay.Length)
            {
                this.timer.Interval = TimeSpan.FromMilliseconds(timerDelay[this.timerCounter++]);
            }
            double zoom = addFlow.Zoom > 0 ? addFlow.Zoom : 1.0;
            double dx = this.step.Width / zoom;
            double dy = this.step.Height / zoom;
            if (snapToGrid && addFlow.GridSnap)
            {
                Size gridSize = addFlow.GridSize;
                if (gridSize.Width > 0)
                {
                    dx = Math.Max(1.0, Math.Round(dx / gridSize.Width)) * gridSize.Width;
                }
                if (gridSize.Height > 0)
                {
                    dy = Math.Max(1.0, Math.Round(dy / gridSize.Height)) * gridSize.Height;
                }
            }
            dx *= this.horizontalDirection;
            dy *= this.verticalDirection;
            // Scrolling back stops at the top or left edge; the offsets are in screen pixels.
            if (addFlow.HorizontalOffset + dx * zoom < 0)
            {
                dx = -addFlow.HorizontalOffset / zoom;
            }
            if (addFlow.VerticalOffset + dy * zoom < 0)
            {
                dy = -addFlow.VerticalOffset / zoom;
            }
            addFlow.SetHorizontalOffset(addFlow.HorizontalOffset + dx * zoom);
            addFlow.SetVerticalOffset(addFlow.VerticalOffset + dy * zoom);
            this.offset = new Point(this.offset.X + dx, this.offset.Y + dy);
            return this.offset;
        }

        /// <summary>
        /// Stops the timer and detaches the tick handler.
        /// </summary>
        internal void Stop()
        {
            if (this.timer.IsEnabled)
            {
                this.timer.Stop();
            }
            if (this.tick != null)
            {
                this.timer.Tick -= this.tick;
                this.tick = null;
            }
        }
    }
}

/*
 * A templated handle on a link that the user drags to move one point of that link. Pressing the
 * left button sets IsTracking, IsStretchingLink and CapturedLink on the owning AddFlow. It also
 * clears the link's attached end, captures the mouse and hands Link.StartManipulatingShape the
 * handle's index in Link.Handles. Each mouse move snaps the pointer and first tries to attach the
 * link to a port. Failing that, it starts auto-scroll, and only if that does not start does it
 * track the link directly; timer ticks track to DragOrigin shifted by the scroll vector. Releasing
 * the left button or pressing the right one finishes the drag at the handle's centre.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Norritia.Silverlight.Flow
{
    [DesignTimeVisible(false)]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    public class StretchHandle : Control
    {
        /// <summary>
        /// Static, so it is shared by all StretchHandle instances; mouse down and mouse move write
        /// it, and the auto-scroll tick reads it as the base point.
        /// </summary>
        internal static Point DragOrigin;
        private AddFlow _AddFlow;
        private Link _Link;
        /// <summary>
        /// Handlers are attached once here; while AddFlow is null, all of them do nothing.
        /// </summary>
        public StretchHandle()
            : base()
        {
            DefaultStyleKey = typeof(StretchHandle);

            // Event Handlers
            MouseEnter += new MouseEventHandler(StretchHandle_MouseEnter);
            MouseLeave += new MouseEventHandler(StretchHandle_MouseLeave);

            MouseLeftButtonDown += new MouseButtonEventHandler(StretchHandle_MouseLeftButtonDown);
            MouseMove += new MouseEventHandler(StretchHandle_MouseMove);
            MouseLeftButtonUp += new MouseButtonEventHandler(StretchHandle_MouseLeftButtonUp);
            MouseRightButtonDown += new MouseButtonEventHandler(StretchHandle_MouseRightButtonDown);

            LayoutUpdated += new EventHandler(StretchHandle_LayoutUpdated);
        }

        /// <summary>
        /// While the flow virtualizes, the handle is collapsed when its bounds miss the viewport,
        /// found by dividing scroll offsets and sizes by the zoom. A zero-size viewport or a
        /// zero-size handle leaves Visibility unchanged.
        /// </summary>
        void StretchHandle_LayoutUpdated(object sender, EventArgs e)
        {
            var flow = AddFlow;
            if (flow != null)
            {
                if (flow.IsVirtualizing)
                {
                    var sv = flow.ScrollViewer;
                    if (sv != null)
                    {
                        var zoom = flow.Zoom;
                        var left = sv.HorizontalOffset / zoom;
                        var top = sv.VerticalOffset / zoom;
                        var width = sv.ViewportWidth / zoom;
                        var height = sv.ViewportHeight / zoom;
                        var viewPort = new Rect(left, top, width, height);

                        if (viewPort.Width != 0)
                        {
                            if (viewPort.Height != 0)
                            {
                                var myBounds = GetBounds();
                                if ((myBounds.Height != 0) || (myBounds.Width != 0))
                                {
                                    myBounds.Intersect(viewPort);
                                    if (myBounds.IsEmpty)
                                    {
                                        Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        void StretchHandle_MouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        void StretchHandle_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
        }

        /// <summary>
        /// Unlike a move, starting a drag checks no permission flag, and Link must be set because
        /// it is dereferenced directly.
        /// </summary>
        void StretchHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var flow = AddFlow;
            if (flow != null)
            {
                flow.IsTracking = true;
                flow.IsStretchingLink = true;
                flow.CapturedLink = Link;
                Link.EndAttached = null;
                CaptureMouse();
                // The handle's position in Link.Handles identifies the link point being moved; it
                // is -1 if this handle is not in the list.
                var number = Link.Handles.IndexOf(this);
                Point pt = e.GetPosition(flow);
                if (flow.GridSnap)
                {
                    pt = flow.SnapToGrid(pt);
                }
                DragOrigin = pt;
                Link.StartManipulatingShape(flow, number);
            }
        }

        void StretchHandle_MouseMove(object sender, MouseEventArgs e)
        {
            var flow = AddFlow;
            if (flow != null)
            {
                if (flow.IsStretchingLink && flow.IsTracking)
                {
                    Point pt = e.GetPosition(flow);
                    if (flow.GridSnap)
                    {
                        pt = flow.SnapToGrid(pt);
                    }
                    // DragOrigin is updated before the port and scroll checks, so a later timer
                    // tick offsets from the newest pointer position.
                    DragOrigin = pt;
                    // When the link attaches to a port, the method returns here, skipping both
                    // auto-scroll and direct tracking for this move.
                    var attached = flow.PortAttach(Link, pt);
                    // If it attached to a port, don't autoscroll
                    if (attached)
                        return;
                    // Setup the Mouse position relative to the parent
                    var sv = flow.ScrollViewer;
                    // The auto-scroll point is kept in scroll-viewer coordinates, not in AddFlow
                    // coordinates like pt.
                    if (sv != null)
                        flow._ScrollViewPoint = e.GetPosition(sv);
                    // Setup the Timer to Start Auto Scrolling Mode
                    var success = flow.AutoScroll(StretchTimerScrollOnTick);
                    // Process it like a Default Drop.
                    if (!success)
                        Link.DoTracking(flow, pt);
                }
            }
        }

        void StretchHandle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LeftOrRightButtonUp();
        }

        void StretchHandle_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            LeftOrRightButtonUp();
        }

        /// <summary>
        /// Shared by left-button-up and right-button-down; it acts only during tracking, and
        /// finishes the link only when the drag was a stretch.
        /// </summary>
        void LeftOrRightButtonUp()
        {
            var flow = AddFlow;
            if (flow != null)
            {
                if (flow.IsTracking)
                {
                    flow.IsTracking = false;
                    ReleaseMouseCapture();
                    if (flow.IsStretchingLink)
                    {
                        flow.IsStretchingLink = false;
                        // The drag ends at the handle's own centre rather than the last pointer
                        // position, snapped to the grid when GridSnap is on.
                        var pt = GetLinkCenter();
                        if (flow.GridSnap)
                        {
                            pt = flow.SnapToGrid(pt);
                        }
                        Link.StopManipulatingShape(flow, pt);
                    }
                }
            }
        }

        /// <summary>
        /// Tracks to the last pointer position plus the current scroll vector: DragOrigin (300,200)
        /// with a vector of (10,0) tracks to (310,200). DragOrigin is not changed here.
        /// </summary>
        void StretchTimerScrollOnTick(object sender, EventArgs args)
        {
            var flow = AddFlow;
            if (flow != null)
            {
                var scrollPoint = flow.ComputeScrollVector();
                var pt = new Point(DragOrigin.X + scrollPoint.X, DragOrigin.Y + scrollPoint.Y);
                Link.DoTracking(flow, pt);
            }
        }

        public AddFlow AddFlow
        {
            get { return _AddFlow; }
            internal set { _AddFlow = value; }
        }

        public Link Link
        {
            get { return _Link; }
            internal set { _Link = value; }
        }

        /// <summary>
        /// The centre is the Canvas position plus half the size: left 95 with width 10 gives x 100.
        /// </summary>
        internal Point GetLinkCenter()
        {
            return new Point(Canvas.GetLeft(this) + Width / 2, Canvas.GetTop(this) + Height / 2);
        }

        /// <summary>
        /// Inverse of GetLinkCenter: centring on x 100 with width 10 sets left to 95.
        /// </summary>
        internal void CenterOn(Point value)
        {
            Canvas.SetLeft(this, value.X - Width / 2);
            Canvas.SetTop(this, value.Y - Height / 2);
        }

        internal Rect GetBounds()
        {
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), Width, Height);
        }
    }
}

/*
 * A templated control that the user drags to rotate every selected rotatable node around the
 * centre of the node it is attached to. Pressing the left button starts tracking on the owning
 * AddFlow, captures the mouse and records DragOrigin. When the task manager manages nodes at
 * runtime, it also gives each node a NodeRotationTask holding its starting angle. Each mouse move
 * adds the same angle change to all selected rotatable nodes. Releasing the left button or
 * pressing the right one ends the drag, submits those tasks as one RotateSelectedNodes group and
 * refreshes the links. While the flow virtualizes, layout updates collapse the handle whenever it
 * lies outside the visible area.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Metadata;

namespace Norritia.Silverlight.Flow
{
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    public class RotateHandle : Control
    {
        /// <summary>
        /// Static, so it is shared by every RotateHandle instance; it holds the last pointer
        /// position in AddFlow coordinates, snapped when GridSnap is on.
        /// </summary>
        internal static Point DragOrigin;
        /// <summary>
        /// While true, DoTracking returns without rotating; it is set from ShouldUpdateUI when a
        /// drag starts and from ShouldUpdateUISoon after each applied rotation.
        /// </summary>
        private bool _lockRot;
        /// <summary>
        /// Assigned only through the internal setter; while it is null, every mouse and layout
        /// handler does nothing.
        /// </summary>
        private AddFlow _AddFlow;
        /// <summary>
        /// DoTracking reads this node's bounds and angle, so it must be set before a rotation drag
        /// starts.
        /// </summary>
        private Node _Node;
        public RotateHandle()
            : base()
        {
            // Makes the control take its default style and template from its own type; that
            // template supplies the Normal and MouseOver states named in the attributes.
            DefaultStyleKey = typeof(RotateHandle);
            // Event Handlers
            LayoutUpdated += RotateHandle_LayoutUpdated;

            // Mouse Events
            MouseEnter += RotateHandle_MouseEnter;
            MouseLeave += RotateHandle_MouseLeave;

            MouseLeftButtonDown += RotateHandle_MouseLeftButtonDown;
            MouseMove += RotateHandle_MouseMove;
            MouseLeftButtonUp += RotateHandle_MouseLeftButtonUp;
            MouseRightButtonDown += RotateHandle_MouseRightButtonDown;
        }

        void RotateHandle_LayoutUpdated(object sender, EventArgs e)
        {
            var flow = AddFlow;
            if (flow != null)
            {
                if (flow.IsVirtualizing)
                {
                    var sv = flow.ScrollViewer;
                    if (sv != null)
                    {
                        // Scroll offsets and viewport sizes are in zoomed pixels, so dividing by
                        // the zoom gives canvas units: an offset of 200 at zoom 2 becomes left
                        // 100.
                        var zoom = flow.Zoom;
                        var left = sv.HorizontalOffset / zoom;
                        var top = sv.VerticalOffset / zoom;
                        var width = sv.ViewportWidth / zoom;
                        var height = sv.ViewportHeight / zoom;
                        var viewPort = new Rect(left, top, width, height);

                        // A viewport of zero width or height, as before the scroll viewer is
                        // measured, leaves Visibility as it was.
                        if (viewPort.Width != 0)
                        {
                            if (viewPort.Height != 0)
                            {
                                var myBounds = GetBounds();
                                // A handle whose bounds are zero in both width and height is left
                                // alone rather than tested.
                                if ((myBounds.Height != 0) || (myBounds.Width != 0))
                                {
                                    // Intersect turns myBounds into Rect.Empty when the handle and
                                    // the viewport do not overlap, which collapses the handle.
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

        private void RotateHandle_MouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        private void RotateHandle_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
        }

        private void RotateHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var flow = AddFlow;
            if (flow != null)
            {
                if (flow.CanRotateNode)
                {
                    flow.IsTracking = true;
                    flow.IsRotatingNode = true;
                    // The capture keeps move and button-up events coming to this handle even when
                    // the pointer leaves it during the drag.
                    CaptureMouse();
                    Point pt = e.GetPosition(flow);
                    if (flow.GridSnap)
                    {
                        pt = flow.SnapToGrid(pt);
                    }
                    DragOrigin = pt;
                    // Runs after DragOrigin is set because StartManipulatingShape passes
                    // DragOrigin to ShouldUpdateUI.
                    StartManipulatingShape(flow);
                }
            }
        }

        private void RotateHandle_MouseMove(object sender, MouseEventArgs e)
        {
            var flow = AddFlow;
            if (flow != null)
            {
                if (flow.CanRotateNode)
                {
                    // IsTracking is set on button down and cleared in LeftOrRightButtonUp, so
                    // moves outside a drag are ignored.
                    if (flow.IsTracking)
                    {
                        Point pt = e.GetPosition(flow);
                        if (flow.GridSnap)
                        {
                            pt = flow.SnapToGrid(pt);
                        }
                        RotateHandle handle = sender as RotateHandle;
                        DoTracking(flow, pt, handle);
                        DragOrigin = pt;
                    }
                }
            }
        }

        private void RotateHandle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LeftOrRightButtonUp();
        }

        private void RotateHandle_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            LeftOrRightButtonUp();
        }

        /// <summary>
        /// Shared by left-button-up and right-button-down. Checking IsRotatingNode means only a
        /// rotation drag commits rotation tasks, and clearing it first lets StopManipulatingShape
        /// run once per drag.
        /// </summary>
        private void LeftOrRightButtonUp()
        {
            var flow = AddFlow;
            if (flow != null)
            {
                if (flow.IsTracking)
                {
                    flow.IsTracking = false;
                    ReleaseMouseCapture();
                    if (flow.IsRotatingNode)
                    {
                        flow.IsRotatingNode = false;
                        StopManipulatingShape(flow);
                    }
                }
            }
        }

        private void StartManipulatingShape(AddFlow flow)
        {
            _lockRot = flow.ShouldUpdateUI(DragOrigin);

            //Wrap a "manage a group of nodes action"
            if (flow.TaskManager.RuntimeManageNodes)
            {
                var nodes = flow.SelectedItems.OfType<Node>().Where(n => n.IsRotatable);
                foreach (var node in nodes)
                {
                    var transform = node.RenderTransform as RotateTransform;
                    // A node whose RenderTransform is not a RotateTransform is recorded with a
                    // starting angle of 0.
                    var angle = transform == null ? 0 : transform.Angle;
                    node.Task = new NodeRotationTask(flow, node, angle);
                }
            }
        }

        private void DoTracking(AddFlow flow, Point to, RotateHandle handle)
        {
            if (_lockRot)
                return;
            if (flow.CanShowJumps) //Don't draw link jumps when we're busy rotating
                flow._ShowJumps = false;
            Point center = AddFlow.GetCenter(handle.Node.GetBounds());
            Point line = new Point(to.X - center.X, to.Y - center.Y);
            // Atan2 gives the pointer's angle around the centre, from -180 to 180 degrees. With
            // the centre at (100,100) and the pointer at (100,150), line is (0,50) and the angle
            // is 90. If the handle's node is at 30, the delta is 60, so that node reaches 90 and
            // every other selected node also turns by 60, keeping its offset.
            var pointerAngle = Math.Atan2(line.Y, line.X) * 180 / Math.PI;
            var deltaAngle = pointerAngle - handle.Node.RotationAngle;
            // SkipUndo is raised only around the per-move angle changes; the undo entry for the
            // drag is the group submitted in StopManipulatingShape.
            flow.TaskManager.SkipUndo = true;
            var nodes = flow.SelectedItems.OfType<Node>().Where(n => n.IsRotatable);
            foreach (var node in nodes)
            {
                node.RotationAngle = node.RotationAngle + deltaAngle;
            }
            flow.TaskManager.SkipUndo = false;
            _lockRot = flow.ShouldUpdateUISoon(pointerAngle);
        }

        private void StopManipulatingShape(AddFlow flow)
        {
            if (flow.CanShowJumps) //Re-activate drawing link jumps
                flow._ShowJumps = true;
            // This is a deferred query, so each loop below re-reads the current selection.
            var nodes = flow.SelectedItems.OfType<Node>().Where(n => n.IsRotatable);
            if (flow.TaskManager.RuntimeManageNodes)
            {
                // Submits the tasks stored by StartManipulatingShape as one RotateSelectedNodes
                // group, so the whole drag forms one group.
                flow.TaskManager.StartGroup(Action.RotateSelectedNodes);
                foreach (var node in nodes)
                {
                    flow.TaskManager.SubmitTask(node.Task);
                }
                flow.TaskManager.EndGroup();
            }

            //Update all the links -- We're doing this because links don't depend on properties,
            //they need to be actively updated and have so many points.
            foreach (var node in nodes)
            {
                foreach (var link in node.Links)
                {
                    link.UpdateEndpointPositions(flow);
                }
            }

            //Update the UI
            flow.InvalidateMeasure();
        }

        public AddFlow AddFlow
        {
            get { return _AddFlow; }
            internal set { _AddFlow = value; }
        }

        public Node Node
        {
            get { return _Node; }
            internal set { _Node = value; }
        }

        /// <summary>
        /// The rectangle comes from the Canvas position plus Width and Height, in the same unzoomed
        /// units as the viewport it is compared with.
        /// </summary>
        internal Rect GetBounds()
        {
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), Width, Height);
        }
    }
}

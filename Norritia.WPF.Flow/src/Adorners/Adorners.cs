/*
 * Two adorners laid over the AddFlow control give live feedback while the user drags out a new
 * caption or a new link, then create that item when the mouse button is released. Each one starts
 * at the drag origin and captures the mouse on the first move with the left button down. It tracks
 * an end point and repaints, either directly or from the auto-scroll timer tick it hands to the
 * view's AutoScrollManager. On mouse up it removes itself from the adorner layer and clears the
 * view's creating flag. If the gesture passes its checks, it builds the item, passes it to the
 * view's Invoke method with IgnoreNextSelectionChange raised around the call, and selects it only
 * if it landed in Items. Both draw a transparent rectangle over their full render size; a
 * transparent brush is hit-testable in WPF, unlike a null one, so the adorner receives mouse input
 * anywhere over the control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using Norritia.WPF.Flow;

namespace Adorners
{
    internal class CaptionDrawAdorner : Adorner
    {
        /// <summary>
        /// Drag threshold in diagram units. A caption is rejected only when both the width and the
        /// height of the drag are under this value, so a drag 4 wide and 30 tall still creates a
        /// caption.
        /// </summary>
        private const double MinSize = 10.0;

        private AddFlow view;
        private Point startPoint;
        private Point endPoint;

        /// <summary>
        /// The point is in the control's coordinates. Start and end begin equal, so the first
        /// render draws a zero-size shape. IsCreatingCaption is raised here and lowered again in
        /// OnMouseUp or OnLostMouseCapture.
        /// </summary>
        internal CaptionDrawAdorner(AddFlow addflow, Point point) : base(addflow)
        {
            this.view = addflow;

            if (view.GridSnap)
                point = view.SnapToGrid(point);

            this.startPoint = point;
            this.endPoint = point;

            view.IsCreatingCaption = true;

        }

        /// <summary>
        /// Handed to AutoScrollManager.TryStart as the tick handler. While the drag sits near an
        /// edge, each tick scrolls one step and repaints the preview.
        /// </summary>
        private void TimerScrollOnTick(object sender, EventArgs args)
        {
            view.AutoScrollManager.ScrollStep(view, true);
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // The preview is drawn from the view's CaptionModel (stroke, fill and geometry), so it
            // looks like a caption built with the model's settings.
            Caption model = this.view.CaptionModel;
            Pen pen = new Pen(model.Stroke, model.StrokeThickness);

            // Rect(Point, Point) normalises the corners, so dragging up or to the left gives the
            // same rectangle as dragging down and to the right.
            Rect rect = new Rect(this.startPoint, this.endPoint);
            Geometry geometry = model.BuildGeometry(model.Geometry, rect);

            dc.DrawGeometry(model.Fill, pen, geometry);
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(this.RenderSize));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capture is taken on the first move rather than in the constructor, so that moves
                // and the release outside the adorner still reach these handlers.
                if (!this.IsMouseCaptured)
                    this.CaptureMouse();

                this.endPoint = e.GetPosition(this);

                if (this.view.GridSnap)
                    this.endPoint = this.view.SnapToGrid(this.endPoint);

                // When TryStart returns false, the adorner repaints itself here. Otherwise the
                // repaint is left to TimerScrollOnTick, which TryStart was given.
                if (!this.view.AutoScrollManager.TryStart(this.view, new EventHandler(TimerScrollOnTick)))
                {
                    this.InvalidateVisual();
                }
            }
            else
            {
                // A move without the left button down ends the capture. The adorner stays in the
                // layer until a mouse up arrives or capture is lost.
                if (this.IsMouseCaptured)
                    this.ReleaseMouseCapture();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
                this.ReleaseMouseCapture();

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(view);
            if (adornerLayer != null)
                adornerLayer.Remove(this);

            this.view.IsCreatingCaption = false;

            bool isOK = true;
            // Example: start (10,10) and end (15,40) give dx 5 and dy 30. Because dy is at least
            // 10, isOK stays true.
            if (Math.Abs(this.endPoint.X - this.startPoint.X) < MinSize)
                if (Math.Abs(this.endPoint.Y - this.startPoint.Y) < MinSize)
                    isOK = false;

            if (isOK)
            {
                // Normalised rectangle: start (100,50) and end (40,20) give Left 40, Top 20, Width
                // 60, Height 30.
                Rect rect = new Rect(this.startPoint, this.endPoint);

                // mask selection change refreshing               
                this.view.IgnoreNextSelectionChange = true;
                Caption caption = new Caption(rect.Left, rect.Top, rect.Width, rect.Height, null, null, this.view);
                this.view.InvokeAddCaption(caption);
                this.view.IgnoreNextSelectionChange = false;

                if (caption != null)
                {
                    // if not added do not select it
                    if (this.view.Items.Contains(caption))
                    {
                        // Selection replaces whatever was selected before, leaving only the new
                        // caption selected.
                        if (caption.IsSelectable == true)
                        {
                            this.view.UnselectAll();
                            caption.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Capture can be lost without a release, for example when another element captures the
        /// mouse. The adorner then removes itself and ends caption creation without creating
        /// anything.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(view);
            if (adornerLayer != null)
                adornerLayer.Remove(this);

            this.view.IsCreatingCaption = false;
        }
    }

    internal class LinkDrawAdorner : Adorner
    {
        private PathGeometry geometry;
        /// <summary>
        /// toNode starts out as the source. A release with no move in between therefore targets the
        /// source itself, and the canReflex check turns that into a silent no-op.
        /// </summary>
        private Node fromNode;
        private Node toNode;
        private Pen pen;
        /// <summary>
        /// Becomes true once UpdateAdorner finds the pointer over anything other than the source,
        /// including empty space. Until then, releasing over the source creates no self-link.
        /// </summary>
        private bool canReflex;
        private AddFlow view;
        private Point endPoint;
        /// <summary>
        /// orgPoint is the source pin's anchor. dstPoint is set only when the link is dropped on an
        /// in-pin of a node in Pin mode.
        /// </summary>
        private Point orgPoint;
        private Point dstPoint;
        private Pin srcPin;
        /// <summary>
        /// Reused for each preview update. It holds just the end point of the straight rubber-band
        /// line.
        /// </summary>
        private PointCollection points = new PointCollection();

        /// <summary>
        /// srcPin is dereferenced below, so it must not be null here.
        /// </summary>
        internal LinkDrawAdorner(AddFlow addflow, Node fromNode, Pin srcPin) : base(addflow)
        {
            this.view = addflow;
            this.fromNode = fromNode;
            this.toNode = fromNode;
            this.srcPin = srcPin;

            Point point = srcPin.GetAnchorPoint();
            this.orgPoint = point;

            this.canReflex = false;

            this.pen = new Pen(Brushes.Black, 1.0);
            this.pen.LineJoin = PenLineJoin.Round;

            this.Cursor = Cursors.Cross;

            // The initial figure is a one-point polyline at the anchor. The preview only becomes a
            // visible line once UpdateAdorner moves its end.
            this.geometry = new PathGeometry();
            PathFigure figure = new PathFigure();
            figure.StartPoint = point;

            PolyLineSegment segment = new PolyLineSegment();
            segment.Points.Add(point);

            figure.Segments.Add(segment);
            geometry.Figures.Add(figure);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Stroke only, no fill: the geometry is an open line.
            dc.DrawGeometry(null, this.pen, this.geometry);
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(this.RenderSize));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!this.IsMouseCaptured)
                    this.CaptureMouse();

                this.endPoint = e.GetPosition(this);

                if (!this.view.AutoScrollManager.TryStart(this.view, new EventHandler(TimerScrollOnTick)))
                {
                    this.UpdateAdorner();
                }
            }
            else
            {
                if (this.IsMouseCaptured)
                    this.ReleaseMouseCapture();

            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // The release is validated in this order. A Pin-mode target without a pin under the
            // pointer is dropped silently. Then come the incoming-link check, the self-link checks
            // and the multi-link check, where the errors are raised only when CanFireError is set.
            // Releasing over empty space (toNode null) creates nothing.
            Pin dstPin = null;

            if (this.IsMouseCaptured)
                this.ReleaseMouseCapture();

            // Cleared first, so timer ticks still pending after the release no longer scroll or
            // repaint (TimerScrollOnTick tests this flag).
            this.view.IsCreatingLink = false;

            if (this.toNode != null)
            {
                if (this.toNode.InConnectionMode == ConnectionMode.Pin)
                {
                    dstPin = this.toNode.GetInPinAt(e.GetPosition(view));

                    if (dstPin != null)
                        this.dstPoint = dstPin.GetAnchorPoint();
                }
            }

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(view);
            if (adornerLayer != null)
                adornerLayer.Remove(this);

            if (this.toNode != null)
            {
                // The hover highlight is cleared before any of the early returns below.
                this.toNode.IsLinkingOver = false;

                if (this.toNode.InConnectionMode == ConnectionMode.Pin)
                {
                    if (dstPin == null)
                        return;
                }

                if (this.toNode.IsInLinkable == false)
                {
                    if (this.view.CanFireError)
                        this.view.RaiseError(ErrorEventType.IncomingLinkError);
                    return;
                }

                if (this.fromNode == this.toNode)
                {
                    // The pointer never left the source node during the drag, so this is treated
                    // as a plain click and not as a self-link attempt.
                    if (!this.canReflex)
                        return;

                    if (this.view.CanReflexLink == false)
                    {
                        if (this.view.CanFireError)
                            this.view.RaiseError(ErrorEventType.ReflexiveError);
                        return;
                    }
                }

                if (!this.view.CanMultiLink)
                {
                    if (this.fromNode.HasLinkTo(this.toNode) == true)
                    {
                        if (this.view.CanFireError)
                            this.view.RaiseError(ErrorEventType.MultilinkError);
                        return;
                    }
                }

                // mask selection change refreshing                                
                this.view.IgnoreNextSelectionChange = true;

                // -1 means no pin. The source pin index is used only when the source node's
                // outgoing mode is Pin, and the target pin index only when one was found under the
                // pointer.
                int originPin = (this.srcPin != null && this.fromNode.OutConnectionMode == ConnectionMode.Pin) ? this.srcPin.Index : -1;
                int destPin = (dstPin != null) ? dstPin.Index : -1;

                Link link = new Link(this.fromNode, this.toNode, originPin, destPin, null, this.view);

                // we need to insert the calculated points to avoid an undesigned display                
                this.view.InvokeAddLink(link);
                this.view.IgnoreNextSelectionChange = false;

                if (link != null)
                {
                    // if not added do not select it
                    if (this.view.Items.Contains(link))
                    {
                        // For pin connections the first and last points are set to the pin anchors
                        // after adding, overriding the points computed when the link was built. They
                        // are set undo-free (SetPointUnrecorded), so the recorded LinkAdd stays the
                        // last action.
                        if (link.Org != null)
                        {
                            if (link.Org.OutConnectionMode == ConnectionMode.Pin)
                            {
                                link.SetPointUnrecorded(0, this.orgPoint);
                                this.view.NeedLayoutUpdate = true;

                                // The handles of a selected link are rebuilt because the endpoint
                                // has just moved under them.
                                if (link.IsSelected)
                                    if (link.Adorner != null)
                                        link.Adorner.UpdateHandles(view);
                            }
                        }

                        if (link.Dst != null)
                        {
                            if (link.Dst.InConnectionMode == ConnectionMode.Pin)
                            {
                                // CountPoints() - 1 is the index of the last point, the end at the
                                // target.
                                link.SetPointUnrecorded(link.CountPoints() - 1, this.dstPoint);
                                this.view.NeedLayoutUpdate = true;

                                if (link.IsSelected)
                                    if (link.Adorner != null)
                                        link.Adorner.UpdateHandles(view);
                            }
                        }

                        if (link.IsSelectable)
                        {
                            this.view.UnselectAll();
                            link.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The IsCreatingLink test makes ticks that arrive after OnMouseUp do nothing.
        /// </summary>
        private void TimerScrollOnTick(object sender, EventArgs args)
        {
            if (this.view.IsCreatingLink)
            {
                view.AutoScrollManager.ScrollStep(view, false);
                this.UpdateAdorner();
            }
        }

        /// <summary>
        /// Finds the node under endPoint (see AddFlow.GetNodeAt), makes it toNode and marks it
        /// IsLinkingOver. Once the pointer is off the source node a self-link is allowed on return.
        /// The preview runs from orgPoint to endPoint, all in diagram coordinates (the control's
        /// own coordinates).
        /// </summary>
        private void UpdateAdorner()
        {
            Node node = this.view.GetNodeAt(this.endPoint);

            // The highlight changes only when the node under the pointer changes. Moving within
            // the same node leaves IsLinkingOver and the pin adorner alone.
            if (node != this.toNode)
            {
                if (this.toNode != null)
                    this.toNode.IsLinkingOver = false;
                this.toNode = node;
                if (node != null)
                {
                    node.IsLinkingOver = true;
                    // Its pins are shown, so that the link can be dropped on one.
                    this.view.ShowPinAdorner(node);
                }
            }

            // Once set, canReflex stays true for the rest of the drag, even if the pointer comes
            // back to the source.
            if (node != this.fromNode)
                this.canReflex = true;

            Point start = this.orgPoint;
            // The preview is always one straight segment from orgPoint to the pointer. The figure
            // is rebuilt each time and replaces the previous one in the same geometry.
            this.points.Clear();
            this.points.Add(this.endPoint);

            PathFigure figure = new PathFigure();
            figure.StartPoint = start;
            figure.Segments.Add(new PolyLineSegment(this.points, true));
            this.geometry.Figures.Clear();
            this.geometry.Figures.Add(figure);

            this.InvalidateVisual();
        }
    }

}

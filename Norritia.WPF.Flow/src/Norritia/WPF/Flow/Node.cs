/*
 * Diagram node with bounds, a geometry scaled into those bounds, a rotation angle, pins, and the
 * links that touch it. Setting Location, Size or RotationAngle on a node attached to an AddFlow
 * records an undo task through the diagram's TaskManager. It then updates each link's ends, route
 * or drawing, moves captions and adorner handles, and extends or recomputes the graph rectangle. A
 * new node copies its look and flags from a template node, or from the diagram's NodeModel in one
 * constructor, or else takes fixed defaults.
 */
using Adorners;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Norritia.WPF.Flow
{
    public class Node : ContentItem
    {
        /// <summary>
        /// Links whose Org or Dst is this node; Initialize creates an empty list in both of its
        /// branches.
        /// </summary>
        private List<Link> links;
        /// <summary>
        /// Pin positions as points; ShouldSerializePinsLayout compares this collection with the
        /// NodeModel's layout.
        /// </summary>
        private PointCollection pinsLayout;
        /// <summary>
        /// Pin objects are never set by Initialize, so they stay null there, and the pin lookup
        /// methods check for null.
        /// </summary>
        private List<Pin> pins;
        private Geometry geometry;
        private double rotationAngle;
        private ConnectionMode inConnectionMode;
        private ConnectionMode outConnectionMode;
        private bool isLinkingOver;
        private bool isInLinkable;
        private bool isOutLinkable;

        public Node()
        {
            this.Initialize(null);
        }

        /// <summary>
        /// A negative position or size throws OutOfArea before anything is set, while zero is
        /// accepted. The given node only serves as a template whose settings are copied, and its
        /// text is then replaced by text.
        /// </summary>
        public Node(double left, double top, double width, double height, string text, Node node)
        {
            if (((left < 0.0) || (top < 0.0)) || ((width < 0.0) || (height < 0.0)))
            {
                throw new AddFlowException(FlowResources.OutOfArea);
            }
            this.Initialize(node);
            base.Bounds = new Rect(left, top, width, height);
            base.Text = text;
        }

        /// <summary>
        /// The same checks apply here. A null addflow gives the default settings; otherwise the
        /// diagram's NodeModel is the template.
        /// </summary>
        public Node(double left, double top, double width, double height, string text, AddFlow addflow)
        {
            if (((left < 0.0) || (top < 0.0)) || ((width < 0.0) || (height < 0.0)))
            {
                throw new AddFlowException(FlowResources.OutOfArea);
            }
            this.Initialize((addflow != null) ? addflow.NodeModel : null);
            base.Bounds = new Rect(left, top, width, height);
            base.Text = text;
        }

        [Category("Data"), Browsable(false), Description("Returns the collection of links that come to the node or that leave it")]
        public List<Link> Links
        {
            get
            {
                return this.links;
            }
            internal set
            {
                this.links = value;
            }
        }

        [Category("Behavior"), DefaultValue(null), Description("Sets or gets the list of node pins"), Browsable(false)]
        public PointCollection PinsLayout
        {
            get
            {
                return this.pinsLayout;
            }
            set
            {
                this.pinsLayout = value;
            }
        }

        /// <summary>
        /// Tells whether PinsLayout differs from the diagram's NodeModel. Without a diagram, any
        /// non-null layout counts. With a diagram, the result is true only when both layouts exist
        /// and differ in count or in some point, e.g. 4 points against the model's 3. If either
        /// layout is null, the result is false.
        /// </summary>
        public bool ShouldSerializePinsLayout()
        {
            if (base.AddFlow == null)
            {
                return (this.PinsLayout != null);
            }

            if ((this.PinsLayout != null) && (base.AddFlow.NodeModel.PinsLayout != null))
            {
                if (this.PinsLayout.Count != base.AddFlow.NodeModel.PinsLayout.Count)
                {
                    return true;
                }
                for (int i = 0; i < this.PinsLayout.Count; i++)
                {
                    if (this.PinsLayout[i] != base.AddFlow.NodeModel.PinsLayout[i])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public List<Pin> Pins
        {
            get
            {
                return this.pins;
            }
            internal set
            {
                this.pins = value;
            }
        }

        [DefaultValue(null), Description("Returns/sets the geometry of the node"), Browsable(false), Category("Appearance")]
        public override Geometry Geometry
        {
            get
            {
                return this.geometry;
            }
            set
            {
                // The comparison is by reference, so assigning an equal but distinct geometry
                // still updates every link.
                if (this.geometry != value)
                {
                    this.geometry = value;
                    // Links is still null while Initialize assigns the template geometry, before
                    // the list is created, and this check lets that assignment through.
                    if (this.Links != null)
                    {
                        foreach (Link link in this.Links)
                        {
                            // Each link recomputes its ends against the new shape, then its route,
                            // then redraws; the node itself redraws last.
                            link.UpdateEnds();
                            link.Reroute();
                            link.Refresh();
                        }
                    }
                    this.Refresh();
                }
            }
        }

        [Category("Layout")]
        public override Point Location
        {
            get
            {
                return base.Bounds.Location;
            }
            set
            {
                if (base.Bounds.Location != value)
                {
                    // Negative coordinates throw before the bounds change, so a rejected move
                    // leaves the node where it was.
                    if ((value.X < 0.0) || (value.Y < 0.0))
                    {
                        throw new AddFlowException(FlowResources.OutOfArea);
                    }
                    // oldBounds is kept for the undo task and for the offset and graph rectangle
                    // checks below.
                    Rect oldBounds = base.Bounds;
                    Rect bounds = oldBounds;
                    bounds.Location = value;
                    base.Bounds = bounds;
                    if (base.AddFlow != null)
                    {
                        TaskManager taskManager = base.AddFlow.TaskManager;
                        // An internal ItemLayout action is opened only while recording and when
                        // none is open, so a move inside an already open action does not start
                        // another.
                        if (taskManager.IsRecording)
                        {
                            if (!taskManager.HasOpenAction())
                            {
                                taskManager.BeginInternalAction(Action.ItemLayout);
                            }
                        }
                        if (taskManager.IsRecording)
                        {
                            taskManager.SubmitTask(new NodeLayoutTask(this, oldBounds));
                        }
                        // This is the offset of the move; for example, a move from (10,10) to
                        // (40,25) gives (30,15). The offset is applied to carried link bends and
                        // to undocked captions.
                        Vector offset = value - oldBounds.Location;
                        if (this.Links != null)
                        {
                            foreach (Link link in this.Links)
                            {
                                // A loop, or a link whose other node moves in the same drag, is
                                // carried whole, once per step.
                                Node other = (link.Org == this) ? link.Dst : link.Org;
                                if ((other == this) || base.AddFlow.IsCarriedLink(link, other))
                                {
                                    link.MoveBends(offset);
                                }
                                link.UpdateEnds();
                                link.Reroute();
                                link.Refresh();
                                // Selected links redraw their handles to follow the new route.
                                if (link.IsSelected && (link.Adorner != null))
                                {
                                    link.Adorner.UpdateHandles(base.AddFlow);
                                }
                            }
                        }
                        this.Refresh();
                        // Docked captions follow the node, as NodeLayoutTask places them on undo;
                        // the others keep their offset from it, recorded with the move.
                        this.ArrangeCaptions();
                        foreach (Caption caption in this.Captions)
                        {
                            if (caption.Dock == DockStyle.None)
                            {
                                caption.MoveBy(offset);
                            }
                        }
                        // The node's handles are redrawn only while it is selected, after links
                        // and captions have moved.
                        if (this.IsSelected && (contentAdorner != null))
                        {
                            contentAdorner.UpdateHandles(base.AddFlow);
                        }
                        // Graph rectangle check, e.g. old bounds (10,10,50,30) moved to x 40 give
                        // dx 30 and a right edge of 90; with GraphRect.Right at 80, the rectangle
                        // is extended to cover the node and its links. A move left by 20 tests the
                        // old right edge (Right - dx) instead, and if that touched or passed
                        // GraphRect.Right, the rectangle is recomputed.
                        double dx = base.Bounds.Left - oldBounds.Left;
                        double dy = base.Bounds.Top - oldBounds.Top;
                        if (((dx > 0.0) && (base.Bounds.Right > base.AddFlow.GraphRect.Right)) || ((dy > 0.0) && (base.Bounds.Bottom > base.AddFlow.GraphRect.Bottom)))
                        {
                            base.AddFlow.ExtendGraphRect(this, true, true);
                            foreach (Link link2 in this.Links)
                            {
                                base.AddFlow.ExtendGraphRect(link2, true, true);
                            }
                        }
                        else if (((dx <= 0.0) && ((base.Bounds.Right - dx) >= base.AddFlow.GraphRect.Right)) || ((dy <= 0.0) && ((base.Bounds.Bottom - dy) >= base.AddFlow.GraphRect.Bottom)))
                        {
                            base.AddFlow.RecomputeGraphRect();
                        }
                        base.AddFlow.TaskManager.EndInternalAction();
                    }
                }
            }
        }

        [Category("Layout")]
        public override Size Size
        {
            get
            {
                return base.Bounds.Size;
            }
            set
            {
                if (base.Bounds.Size != value)
                {
                    // Negative sizes throw before anything changes.
                    if ((value.Width < 0.0) || (value.Height < 0.0))
                    {
                        throw new AddFlowException(FlowResources.OutOfArea);
                    }
                    Rect oldBounds = base.Bounds;
                    Rect bounds = oldBounds;
                    bounds.Size = value;
                    base.Bounds = bounds;
                    if (base.AddFlow != null)
                    {
                        if (base.AddFlow.TaskManager.IsRecording)
                        {
                            // No action is begun or ended here; the layout task is submitted only
                            // while recording.
                            base.AddFlow.TaskManager.SubmitTask(new NodeLayoutTask(this, oldBounds));
                        }
                        // Links only update their ends and redraw; unlike a move, they are not
                        // rerouted and no bends are shifted.
                        foreach (Link link in this.Links)
                        {
                            link.UpdateEnds();
                            link.Refresh();
                            if (link.IsSelected && (link.Adorner != null))
                            {
                                link.Adorner.UpdateHandles(base.AddFlow);
                            }
                        }
                        this.Refresh();
                        // Docked captions follow the node, as NodeLayoutTask places them on undo.
                        this.ArrangeCaptions();
                        if (this.IsSelected && (contentAdorner != null))
                        {
                            contentAdorner.UpdateHandles(base.AddFlow);
                        }
                        double dx = base.Bounds.Left - oldBounds.Left;
                        double dy = base.Bounds.Top - oldBounds.Top;
                        if (((dx > 0.0) && (base.Bounds.Right > base.AddFlow.GraphRect.Right)) || ((dy > 0.0) && (base.Bounds.Bottom > base.AddFlow.GraphRect.Bottom)))
                        {
                            base.AddFlow.ExtendGraphRect(this, true, true);
                            foreach (Link link2 in this.Links)
                            {
                                base.AddFlow.ExtendGraphRect(link2, true, true);
                            }
                        }
                        else if (((dx <= 0.0) && ((base.Bounds.Right - dx) >= base.AddFlow.GraphRect.Right)) || ((dy <= 0.0) && ((base.Bounds.Bottom - dy) >= base.AddFlow.GraphRect.Bottom)))
                        {
                            base.AddFlow.RecomputeGraphRect();
                        }
                        // InvalidateMeasure makes WPF measure the control again with the new node
                        // size.
                        base.AddFlow.InvalidateMeasure();
                    }
                }
            }
        }

        public override double RotationAngle
        {
            get
            {
                return this.rotationAngle;
            }
            set
            {
                // An equal angle does nothing, so no task is recorded.
                if (this.rotationAngle != value)
                {
                    double oldAngle = this.rotationAngle;
                    this.rotationAngle = value;
                    if (base.AddFlow != null)
                    {
                        // A NodeRotate action is begun every time, even when not recording, and is
                        // ended after links and handles are updated.
                        base.AddFlow.TaskManager.BeginInternalAction(Action.NodeRotate);
                        if (base.AddFlow.TaskManager.IsRecording)
                        {
                            base.AddFlow.TaskManager.SubmitTask(new NodeRotateTask(this, oldAngle));
                        }
                        // Only the change is applied. For example, going from 10 to 30 degrees
                        // turns each affected link end by 20 about the centre of Bounds.
                        double angleChange = this.rotationAngle - oldAngle;
                        Point center = BorderPointExtractor.GetCenter(base.Bounds);
                        foreach (Link link in this.Links)
                        {
                            link.UpdateEnds();
                            if (this == link.Org)
                            {
                                // Only the first point of an outgoing link and the last point of
                                // an incoming link are rotated, and ends in Center mode are not. A
                                // loop link gets both ends turned.
                                if (link.Org.OutConnectionMode != ConnectionMode.Center)
                                {
                                    int firstIndex = 0;
                                    Point point = link.Points[firstIndex];
                                    point = BorderPointExtractor.RotatePoint(point, center, angleChange);
                                    link.Points[firstIndex] = point;
                                }
                            }
                            if (this == link.Dst)
                            {
                                if (link.Dst.InConnectionMode != ConnectionMode.Center)
                                {
                                    int lastIndex = link.Points.Count - 1;
                                    Point point2 = link.Points[lastIndex];
                                    point2 = BorderPointExtractor.RotatePoint(point2, center, angleChange);
                                    link.Points[lastIndex] = point2;
                                }
                            }
                            link.UpdateEnds();
                            link.Refresh();
                            if (link.IsSelected && (link.Adorner != null))
                            {
                                link.Adorner.UpdateHandles(base.AddFlow);
                            }
                        }
                        this.Refresh();
                        if (this.IsSelected && (contentAdorner != null))
                        {
                            contentAdorner.UpdateHandles(base.AddFlow);
                        }
                        base.AddFlow.TaskManager.EndInternalAction();
                    }
                }
            }
        }

        [DefaultValue(ConnectionMode.Center), Category("Behavior"), Description("Indicates how a coming link is connected to the destination node")]
        public ConnectionMode InConnectionMode
        {
            get
            {
                return this.inConnectionMode;
            }
            set
            {
                this.inConnectionMode = value;
            }
        }

        [Category("Behavior"), Description("Indicates how a leaving link is connected to the origin node"), DefaultValue(ConnectionMode.Center)]
        public ConnectionMode OutConnectionMode
        {
            get
            {
                return this.outConnectionMode;
            }
            set
            {
                this.outConnectionMode = value;
            }
        }

        public bool IsLinkingOver
        {
            get
            {
                return this.isLinkingOver;
            }
            internal set
            {
                this.isLinkingOver = value;
            }
        }

        [Description("Determines whether the node accept incoming links"), DefaultValue(true), Category("Behavior")]
        public bool IsInLinkable
        {
            get
            {
                return this.isInLinkable;
            }
            set
            {
                this.isInLinkable = value;
            }
        }

        [Description("Determines whether the node accept outgoing links"), Category("Behavior"), DefaultValue(true)]
        public bool IsOutLinkable
        {
            get
            {
                return this.isOutLinkable;
            }
            set
            {
                this.isOutLinkable = value;
            }
        }

        /// <summary>
        /// Returns the node at the other end, or null when link is null or does not touch this
        /// node; for a loop link it returns this node.
        /// </summary>
        public Node GetLinkedNode(Link link)
        {
            Node node = null;
            if (link != null)
            {
                if (link.Org == this)
                {
                    node = link.Dst;
                }
                else if (link.Dst == this)
                {
                    node = link.Org;
                }
            }
            return node;
        }

        internal Point GetPinPosition(int index)
        {
            // There is no range or null check, so index must be a valid position in Pins.
            return this.Pins[index].GetAnchorPoint();
        }

        /// <summary>
        /// The hit box is Width by Height, centred on the pin's anchor; for example, anchor (20,30)
        /// with a 6 by 6 pin covers (17,27) to (23,33). Only enabled Out pins count, the first
        /// match in list order wins, and null means no pin was hit.
        /// </summary>
        internal Pin GetOutPinAt(Point point)
        {
            Pin pin = null;
            if (this.Pins != null)
            {
                foreach (Pin pin2 in this.Pins)
                {
                    if (pin2.Out && pin2.IsEnabled)
                    {
                        Point location = pin2.GetAnchorPoint();
                        double width = pin2.Width;
                        double height = pin2.Height;
                        Rect rect = new Rect((location.X - (width / 2.0)), (location.Y - (height / 2.0)), width, height);
                        if (rect.Contains(point))
                        {
                            pin = pin2;
                            break;
                        }
                    }
                }
            }
            return pin;
        }

        /// <summary>
        /// The same hit test as GetOutPinAt, but for enabled In pins.
        /// </summary>
        internal Pin GetInPinAt(Point point)
        {
            Pin pin = null;
            if (this.Pins != null)
            {
                foreach (Pin pin2 in this.Pins)
                {
                    if (pin2.In && pin2.IsEnabled)
                    {
                        Point location = pin2.GetAnchorPoint();
                        double width = pin2.Width;
                        double height = pin2.Height;
                        Rect rect = new Rect((location.X - (width / 2.0)), (location.Y - (height / 2.0)), width, height);
                        if (rect.Contains(point))
                        {
                            pin = pin2;
                            break;
                        }
                    }
                }
            }
            return pin;
        }

        /// <summary>
        /// Centres each pin visual on its anchor, then moves the matching end of every link
        /// attached to that pin onto the anchor.
        /// </summary>
        internal void RefreshPinPositions()
        {
            if (this.Pins != null)
            {
                foreach (Pin pin in this.Pins)
                {
                    Point center = pin.GetAnchorPoint();
                    Canvas.SetLeft(pin, center.X - (pin.Width / 2.0));
                    Canvas.SetTop(pin, center.Y - (pin.Height / 2.0));
                    foreach (Link link in this.Links)
                    {
                        Pin orgPin = link.GetOrgPin();
                        if ((orgPin != null) && (orgPin == pin))
                        {
                            link.SetPointUnrecorded(0, center);
                        }
                        Pin dstPin = link.GetDstPin();
                        if ((dstPin != null) && (dstPin == pin))
                        {
                            // The last point index is CountPoints() - 1, and a link whose two ends
                            // use this pin gets both points moved.
                            link.SetPointUnrecorded(link.CountPoints() - 1, center);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes ends and routes only, without redrawing, and does nothing for a node outside
        /// a diagram.
        /// </summary>
        internal void RefreshLinks()
        {
            if (this.Links != null && base.AddFlow != null)
            {
                foreach (Link link in this.Links)
                {
                    link.UpdateEnds();
                    link.Reroute();
                }
            }
        }

        /// <summary>
        /// This check is directional: it is true only for a link from this node to node, and
        /// HasLinkFrom is the reverse. Both stop at the first match and return false for an empty
        /// list.
        /// </summary>
        internal bool HasLinkTo(Node node)
        {
            bool flag = false;
            foreach (Link link in this.Links)
            {
                if ((link.Dst == node) && (link.Org == this))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        internal bool HasLinkFrom(Node node)
        {
            bool flag = false;
            foreach (Link link in this.Links)
            {
                if ((link.Org == node) && (link.Dst == this))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Copies a template's settings or sets defaults. Links and Captions get new empty lists in
        /// both branches, so template links and captions are not shared.
        /// </summary>
        private void Initialize(Node node)
        {
            if (node != null)
            {
                // The geometry is cloned so that later changes to one node's geometry do not reach
                // the other; this assignment runs through the Geometry setter while Links is still
                // null.
                this.Geometry = (node.Geometry != null) ? node.Geometry.Clone() : null;
                base.Fill = node.Fill;
                base.Stroke = node.Stroke;
                base.StrokeThickness = node.StrokeThickness;
                base.DashStyle = node.DashStyle;
                base.Foreground = node.Foreground;
                base.FontFamily = node.FontFamily;
                base.FontSize = node.FontSize;
                base.FontStyle = node.FontStyle;
                base.FontStretch = node.FontStretch;
                base.FontWeight = node.FontWeight;
                base.FontUnderline = node.FontUnderline;
                base.FontStrikethrough = node.FontStrikethrough;
                base.TextTrimming = node.TextTrimming;
                base.TextPosition = node.TextPosition;
                base.TextMargin = node.TextMargin;
                base.ImagePosition = node.ImagePosition;
                base.ImageMargin = node.ImageMargin;
                base.Text = node.Text;
                base.Tooltip = node.Tooltip;
                base.Image = node.Image;
                base.IsEditable = node.IsEditable;
                base.IsXMoveable = node.IsXMoveable;
                base.IsYMoveable = node.IsYMoveable;
                base.IsXSizeable = node.IsXSizeable;
                base.IsYSizeable = node.IsYSizeable;
                base.IsRotatable = node.IsRotatable;
                this.IsInLinkable = node.IsInLinkable;
                this.IsOutLinkable = node.IsOutLinkable;
                base.IsClipContent = node.IsClipContent;
                base.IsImageSizeFitContentArea = node.IsImageSizeFitContentArea;
                base.IsHitTestVisible = node.IsHitTestVisible;
                base.IsSelectable = node.IsSelectable;
                this.OutConnectionMode = node.OutConnectionMode;
                this.InConnectionMode = node.InConnectionMode;
                this.PinsLayout = null;
                // The pin layout is copied point by point into a new collection, so the two nodes
                // do not share it.
                if (node.PinsLayout != null)
                {
                    this.PinsLayout = new PointCollection();
                    foreach (Point point in node.PinsLayout)
                    {
                        this.PinsLayout.Add(point);
                    }
                }
                this.Links = new List<Link>();
                base.Captions = new List<Caption>();
            }
            else
            {
                // Defaults are empty bounds at the origin, centred text and image, a black stroke
                // of thickness 1, every move, size, rotate, edit and link flag on, and Center
                // connection modes.
                base.Bounds = new Rect(0.0, 0.0, 0.0, 0.0);
                base.TextPosition = Norritia.WPF.Flow.TextPosition.CenterMiddle;
                base.ImagePosition = Norritia.WPF.Flow.ImagePosition.CenterMiddle;
                base.TextMargin = new Thickness(0.0, 0.0, 0.0, 0.0);
                base.ImageMargin = new Thickness(0.0, 0.0, 0.0, 0.0);
                base.Stroke = Brushes.Black;
                base.StrokeThickness = 1.0;
                base.IsHitTestVisible = true;
                base.IsSelectable = true;
                base.IsXMoveable = true;
                base.IsYMoveable = true;
                base.IsXSizeable = true;
                base.IsYSizeable = true;
                base.IsRotatable = true;
                base.IsEditable = true;
                this.IsOutLinkable = true;
                this.IsInLinkable = true;
                base.IsClipContent = true;
                base.IsImageSizeFitContentArea = false;
                this.OutConnectionMode = ConnectionMode.Center;
                this.InConnectionMode = ConnectionMode.Center;
                base.Text = null;
                base.Tooltip = null;
                base.Image = null;
                this.PinsLayout = null;
                this.Pins = null;
                this.Links = new List<Link>();
                base.Captions = new List<Caption>();
            }
        }

        /// <summary>
        /// Scales a clone of geometry, or a unit ellipse when geometry is null, from its own bounds
        /// to newRect, then translates it there. For example, 1 by 1 bounds and newRect
        /// (10,20,100,50) give a scale of 100 by 50 and an offset of (10,20).
        /// </summary>
        internal override Geometry BuildGeometry(Geometry geometry, Rect newRect)
        {
            Geometry geometry2 = (geometry != null) ? geometry.Clone() : new EllipseGeometry(new Rect(0.0, 0.0, 1.0, 1.0));
            TransformGroup group = new TransformGroup();
            group.Children.Add(new ScaleTransform((newRect.Width / geometry2.Bounds.Width), (newRect.Height / geometry2.Bounds.Height)));
            group.Children.Add(new TranslateTransform(newRect.Left, newRect.Top));
            // The geometry's existing transform is added last in the group, so it applies after
            // the scale and translation.
            group.Children.Add(geometry2.Transform);
            geometry2.Transform = group;
            return geometry2;
        }
    }
}

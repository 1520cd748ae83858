using Adorners;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// A connection drawn from an origin node to a destination node along a route of points.
    /// Changes of ends, pins and line style are recorded as undoable tasks while the task manager
    /// is recording.
    /// </summary>
    /// <remarks>
    /// Points per line style, decided once from the callers: a new Polyline or Spline link has its
    /// two ends only (index 1 is the destination end), a Bezier link has the two ends and two
    /// control points (indexes 1 and 2), and the orthogonal styles have one point per bend (HVH: 4).
    /// A reflexive link gets two loop points (three for the orthogonal styles). SetPoint with an
    /// index past the last point moves the last point, the destination end; SetPoint of an inner
    /// point aims the ends at it again, while an end set by SetPoint stays where it is set.
    /// </remarks>
    public class Link : Item
    {
        private Node org;
        private Node dst;
        private int pinOrgIndex;
        private int pinDstIndex;
        private PointCollection points;
        private LineStyle lineStyle;
        private Geometry arrowGeometryDst;
        private Geometry arrowGeometryOrg;
        private Geometry arrowGeometryMid;
        private double roundedCornerSize;
        private TextPlacementMode textPlacementMode;
        private bool isOrientedText;
        private bool isStretchable;
        private LinkAdorner linkAdorner;
        // Node bounds when each end was last placed, so an Anywhere end can follow its node;
        // LinkStretchTask swaps them with the points.
        internal Rect orgBounds = Rect.Empty;
        internal Rect dstBounds = Rect.Empty;

        /// <summary>
        /// Length of the horizontal stub that leaves and enters the nodes in the Database style,
        /// and least distance of the loop of a reflexive link from its node.
        /// </summary>
        private const double StubLength = 20.0;

        /// <summary>
        /// Radius of the hop drawn where a segment crosses a link below it.
        /// </summary>
        private const double JumpRadius = 4.5;

        public Link(Node org, Node dst, string text, AddFlow addflow)
            : this(org, dst, -1, -1, text, addflow)
        {
        }

        public Link(Node org, Node dst, int pinOrgIndex, int pinDstIndex, string text, AddFlow addflow)
        {
            // When addflow is null, the default settings are used instead of a control's link
            // model. The link does not add itself to the nodes' Links lists; AddFlow does.
            this.Initialize((addflow != null) ? addflow.LinkModel : null);
            this.org = org;
            this.dst = dst;
            this.pinOrgIndex = pinOrgIndex;
            this.pinDstIndex = pinDstIndex;
            base.Text = text;
            // The nodes need not be in a diagram yet: the route is built from their bounds alone.
            if ((org != null) && (dst != null))
            {
                this.points.Add(this.GetReferencePoint(org, pinOrgIndex));
                this.points.Add(this.GetReferencePoint(dst, pinDstIndex));
                this.Reroute();
            }
        }

        [Category("Data"), Browsable(false), Description("Returns/sets the origin node of the link")]
        public Node Org
        {
            get
            {
                return this.org;
            }
            set
            {
                if (this.org != value)
                {
                    Node oldOrg = this.org;
                    if (base.AddFlow != null)
                    {
                        if (base.AddFlow.TaskManager.IsRecording)
                        {
                            base.AddFlow.TaskManager.SubmitTask(new LinkOrgTask(this, oldOrg));
                        }
                        // A reflexive link is listed once, so the old node keeps it while it is
                        // still the destination.
                        if ((oldOrg != null) && (oldOrg != this.dst))
                        {
                            oldOrg.Links.Remove(this);
                        }
                        if ((value != null) && !value.Links.Contains(this))
                        {
                            value.Links.Add(this);
                        }
                    }
                    this.org = value;
                    // Reroute recomputes the ends as well.
                    this.Reroute();
                }
            }
        }

        [Category("Data"), Browsable(false), Description("Returns/sets the destination node of the link")]
        public Node Dst
        {
            get
            {
                return this.dst;
            }
            set
            {
                if (this.dst != value)
                {
                    Node oldDst = this.dst;
                    if (base.AddFlow != null)
                    {
                        if (base.AddFlow.TaskManager.IsRecording)
                        {
                            base.AddFlow.TaskManager.SubmitTask(new LinkDstTask(this, oldDst));
                        }
                        if ((oldDst != null) && (oldDst != this.org))
                        {
                            oldDst.Links.Remove(this);
                        }
                        if ((value != null) && !value.Links.Contains(this))
                        {
                            value.Links.Add(this);
                        }
                    }
                    this.dst = value;
                    // Reroute recomputes the ends as well.
                    this.Reroute();
                }
            }
        }

        /// <summary>
        /// Index of the origin pin in Org.PinsLayout, or -1 for no pin.
        /// </summary>
        [Category("Behavior"), DefaultValue(-1), Description("Returns/sets the index of the origin pin")]
        public int PinOrgIndex
        {
            get
            {
                return this.pinOrgIndex;
            }
            set
            {
                if (this.pinOrgIndex != value)
                {
                    if ((base.AddFlow != null) && base.AddFlow.TaskManager.IsRecording)
                    {
                        base.AddFlow.TaskManager.SubmitTask(new PinOrgIndexTask(this, this.pinOrgIndex));
                    }
                    this.pinOrgIndex = value;
                    // Reroute recomputes the ends as well.
                    this.Reroute();
                }
            }
        }

        /// <summary>
        /// Index of the destination pin in Dst.PinsLayout, or -1 for no pin.
        /// </summary>
        [Category("Behavior"), DefaultValue(-1), Description("Returns/sets the index of the destination pin")]
        public int PinDstIndex
        {
            get
            {
                return this.pinDstIndex;
            }
            set
            {
                if (this.pinDstIndex != value)
                {
                    if ((base.AddFlow != null) && base.AddFlow.TaskManager.IsRecording)
                    {
                        base.AddFlow.TaskManager.SubmitTask(new PinDstIndexTask(this, this.pinDstIndex));
                    }
                    this.pinDstIndex = value;
                    // Reroute recomputes the ends as well.
                    this.Reroute();
                }
            }
        }

        /// <summary>
        /// The route, from [0] = origin end to [Count - 1] = destination end.
        /// </summary>
        [Browsable(false)]
        public PointCollection Points
        {
            get
            {
                return this.points;
            }
        }

        [Category("Appearance"), DefaultValue(LineStyle.Polyline), Description("Returns/sets the style of the line of the link")]
        public LineStyle LineStyle
        {
            get
            {
                return this.lineStyle;
            }
            set
            {
                if (this.lineStyle != value)
                {
                    // The task saves the points too, so it is submitted before the reroute.
                    if ((base.AddFlow != null) && base.AddFlow.TaskManager.IsRecording)
                    {
                        base.AddFlow.TaskManager.SubmitTask(new LineStyleTask(this, this.lineStyle));
                    }
                    this.lineStyle = value;
                    this.Reroute();
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Arrow head at the destination end, null for none. Arrow geometries point to +X with
        /// their tip at the middle of the right side of their bounds.
        /// </summary>
        [Category("Appearance"), DefaultValue(null), Description("Returns/sets the geometry of the destination arrow")]
        public Geometry ArrowGeometryDst
        {
            get
            {
                return this.arrowGeometryDst;
            }
            set
            {
                if (this.arrowGeometryDst != value)
                {
                    this.arrowGeometryDst = value;
                    this.Refresh();
                }
            }
        }

        [Category("Appearance"), DefaultValue(null), Description("Returns/sets the geometry of the origin arrow")]
        public Geometry ArrowGeometryOrg
        {
            get
            {
                return this.arrowGeometryOrg;
            }
            set
            {
                if (this.arrowGeometryOrg != value)
                {
                    this.arrowGeometryOrg = value;
                    this.Refresh();
                }
            }
        }

        [Category("Appearance"), DefaultValue(null), Description("Returns/sets the geometry of the middle arrow")]
        public Geometry ArrowGeometryMid
        {
            get
            {
                return this.arrowGeometryMid;
            }
            set
            {
                if (this.arrowGeometryMid != value)
                {
                    this.arrowGeometryMid = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Radius of the rounded bends of the straight-segment styles; 0 gives sharp bends.
        /// </summary>
        [Category("Appearance"), DefaultValue(0d), Description("Returns/sets the size of the rounded corners of the link")]
        public double RoundedCornerSize
        {
            get
            {
                return this.roundedCornerSize;
            }
            set
            {
                if (this.roundedCornerSize != value)
                {
                    this.roundedCornerSize = value;
                    this.Refresh();
                }
            }
        }

        [Category("Appearance"), DefaultValue(TextPlacementMode.MiddleSegment), Description("Returns/sets where the text of the link is placed")]
        public TextPlacementMode TextPlacementMode
        {
            get
            {
                return this.textPlacementMode;
            }
            set
            {
                if (this.textPlacementMode != value)
                {
                    this.textPlacementMode = value;
                    this.Refresh();
                }
            }
        }

        [Category("Appearance"), DefaultValue(false), Description("Determines whether the text of the link is rotated to the angle of the link")]
        public bool IsOrientedText
        {
            get
            {
                return this.isOrientedText;
            }
            set
            {
                if (this.isOrientedText != value)
                {
                    this.isOrientedText = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// False stops the user from dragging or adding points; code can still change them.
        /// </summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether the user can stretch the link")]
        public bool IsStretchable
        {
            get
            {
                return this.isStretchable;
            }
            set
            {
                this.isStretchable = value;
            }
        }

        /// <summary>
        /// True when the origin end is bound to a pin: it follows the pin anchor, so a node layout
        /// task need not save it.
        /// </summary>
        internal bool IsOrgOnPin
        {
            get
            {
                return (this.org != null) && this.TryGetPinAnchor(this.org, this.pinOrgIndex, out _);
            }
        }

        /// <summary>
        /// The destination counterpart of IsOrgOnPin.
        /// </summary>
        internal bool IsDstOnPin
        {
            get
            {
                return (this.dst != null) && this.TryGetPinAnchor(this.dst, this.pinDstIndex, out _);
            }
        }

        /// <summary>
        /// The selection adorner, null when the link is not selected.
        /// </summary>
        internal LinkAdorner Adorner
        {
            get
            {
                return this.linkAdorner;
            }
        }

        public int CountPoints()
        {
            return this.points.Count;
        }

        /// <summary>
        /// Moves route point index (0 = origin end) and records the change. An index past the last
        /// point moves the destination end. After an inner point the ends are aimed again at their
        /// new neighbour points, as after AddPoint.
        /// </summary>
        public void SetPoint(int index, Point point)
        {
            if (index >= this.points.Count)
            {
                index = this.points.Count - 1;
            }
            if ((base.AddFlow != null) && base.AddFlow.TaskManager.IsRecording)
            {
                base.AddFlow.TaskManager.SubmitTask(new LinkStretchTask(this));
            }
            this.SetPointUnrecorded(index, point);
            if ((index > 0) && (index < this.points.Count - 1))
            {
                this.UpdateEnds();
            }
        }

        public void SetPoint(Point point, int index)
        {
            this.SetPoint(index, point);
        }

        /// <summary>
        /// Inserts a bend just before the destination end, so successive calls keep their order.
        /// </summary>
        public void AddPoint(Point point)
        {
            if ((base.AddFlow != null) && base.AddFlow.TaskManager.IsRecording)
            {
                base.AddFlow.TaskManager.SubmitTask(new LinkStretchTask(this));
            }
            this.points.Insert(Math.Max(this.points.Count - 1, 0), point);
            // The ends are aimed again at the new bends (UpdateEnds ends with OnPointsChanged).
            this.UpdateEnds();
        }

        /// <summary>
        /// Point at fraction t of the length of the drawn route (0 = origin end, 1 = destination
        /// end). t is not range checked: outside 0..1 the first or last piece is extended.
        /// </summary>
        public Point GetPointPosition(double t)
        {
            if (this.points.Count < 2)
            {
                return (this.points.Count == 1) ? this.points[0] : new Point();
            }
            Vector direction;
            return GetRoutePosition(this.GetFlattenedRoute(), t, out direction);
        }

        internal Pin GetOrgPin()
        {
            return GetPin(this.org, this.pinOrgIndex);
        }

        internal Pin GetDstPin()
        {
            return GetPin(this.dst, this.pinDstIndex);
        }

        /// <summary>
        /// Sets point index without recording, then redraws.
        /// </summary>
        internal void SetPointUnrecorded(int index, Point point)
        {
            this.points[index] = point;
            this.OnPointsChanged();
        }

        /// <summary>
        /// Moves the bends by offset and records the change, so that a link carried along with its
        /// two nodes keeps its shape. The ends are left to UpdateEnds.
        /// </summary>
        internal void MoveBends(Vector offset)
        {
            if ((base.AddFlow != null) && base.AddFlow.TaskManager.IsRecording)
            {
                base.AddFlow.TaskManager.SubmitTask(new LinkStretchTask(this));
            }
            for (int i = 1; i < this.points.Count - 1; i++)
            {
                this.points[i] += offset;
            }
        }

        /// <summary>
        /// Moves each caption by the change of the point at its AnchorPositionOnLink since the
        /// caption was last placed against it (anchorPoint). As ContentItem.ArrangeCaptions, it is
        /// not recorded: whatever changes the route, and its undo, carries the captions.
        /// </summary>
        internal void ArrangeCaptions()
        {
            if ((base.AddFlow == null) || (base.Captions == null))
            {
                return;
            }
            bool skipUndo = base.AddFlow.TaskManager.SkipUndo;
            base.AddFlow.TaskManager.SkipUndo = true;
            foreach (Caption caption in base.Captions)
            {
                Point point = this.GetPointPosition(caption.AnchorPositionOnLink);
                Vector offset = point - caption.anchorPoint;
                caption.anchorPoint = point;
                caption.MoveBy(offset);
            }
            base.AddFlow.TaskManager.SkipUndo = skipUndo;
        }

        /// <summary>
        /// Recomputes the two ends from the nodes: a pin end sits on the pin anchor, a Center end
        /// is clipped at the node outline on the way from the node centre to the next point, and
        /// an Anywhere end keeps its place on the node (see GetEndPoint). Stored bends are kept.
        /// </summary>
        internal void UpdateEnds()
        {
            if ((this.org == null) || (this.dst == null) || (this.points.Count < 2))
            {
                return;
            }
            int last = this.points.Count - 1;
            // With no bend the other end is itself recomputed, so the reference point of the
            // other node is aimed at rather than the stale end.
            Point towardDst = (last == 1) ? this.GetReferencePoint(this.dst, this.pinDstIndex) : this.points[1];
            this.points[0] = this.GetEndPoint(this.org, this.pinOrgIndex, this.org.OutConnectionMode, this.points[0], this.orgBounds, towardDst);
            this.orgBounds = this.org.Bounds;
            Point towardOrg = (last == 1) ? this.points[0] : this.points[last - 1];
            this.points[last] = this.GetEndPoint(this.dst, this.pinDstIndex, this.dst.InConnectionMode, this.points[last], this.dstBounds, towardOrg);
            this.dstBounds = this.dst.Bounds;
            this.OnPointsChanged();
        }

        /// <summary>
        /// Recomputes the bends for the line style, then the ends. Polyline and Spline keep the
        /// user's bends; Bezier keeps its control points once it has two;
        /// Orthogonal and Database are rebuilt; the VH... styles keep the position of each inner
        /// segment, unless a first or last corner would fall inside its node (see
        /// GetOrthogonalPoints), and rebuild the corners so that every segment stays horizontal
        /// or vertical.
        /// </summary>
        internal void Reroute()
        {
            if ((this.org == null) || (this.dst == null))
            {
                return;
            }
            Point a = this.GetReferencePoint(this.org, this.pinOrgIndex);
            Point b = this.GetReferencePoint(this.dst, this.pinDstIndex);
            bool reflexive = (this.org == this.dst);
            int count = this.points.Count;
            List<Point> bends = null;
            switch (this.lineStyle)
            {
                case LineStyle.Polyline:
                case LineStyle.Spline:
                    if ((count < 2) || (reflexive && (count == 2)))
                    {
                        bends = reflexive ? this.GetLoopPoints(false) : new List<Point>();
                    }
                    break;
                case LineStyle.Bezier:
                    if (count < 4)
                    {
                        bends = reflexive ? this.GetLoopPoints(false) : GetCurvePoints(a, b);
                    }
                    break;
                case LineStyle.Database:
                    bends = reflexive ? this.GetLoopPoints(true) : this.GetDatabasePoints(a, b);
                    break;
                case LineStyle.Orthogonal:
                    // Leaves along the longer distance; the middle segment is halfway.
                    string pattern = (Math.Abs(b.X - a.X) >= Math.Abs(b.Y - a.Y)) ? "HVH" : "VHV";
                    bends = reflexive ? this.GetLoopPoints(true) : this.GetOrthogonalPoints(a, b, pattern, false);
                    break;
                default:
                    // The names of the VH... values spell their segments in order.
                    bends = reflexive ? this.GetLoopPoints(true) : this.GetOrthogonalPoints(a, b, this.lineStyle.ToString(), true);
                    break;
            }
            if (bends != null)
            {
                this.points.Clear();
                this.points.Add(a);
                foreach (Point point in bends)
                {
                    this.points.Add(point);
                }
                this.points.Add(b);
            }
            this.UpdateEnds();
        }

        /// <summary>
        /// The adorner is created once and only when the view has an adorner layer, as
        /// ContentItem does.
        /// </summary>
        internal override void OnSelected(AddFlow addFlow)
        {
            if (this.linkAdorner == null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(addFlow);
                if (adornerLayer != null)
                {
                    this.linkAdorner = new LinkAdorner(addFlow, this);
                    adornerLayer.Add(this.linkAdorner);
                }
            }
        }

        internal override void OnDeselected(AddFlow addFlow)
        {
            if (this.linkAdorner != null)
            {
                if (addFlow != null)
                {
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(addFlow);
                    if (adornerLayer != null)
                    {
                        adornerLayer.Remove(this.linkAdorner);
                        this.linkAdorner = null;
                    }
                }
            }
        }

        /// <summary>
        /// Skipped until the link belongs to a view. Draws the line, with its jumps when the view
        /// shows them, the arrows and the text, then takes the drawn area as Bounds. Arrows and
        /// text are placed on the route without jumps.
        /// </summary>
        internal override void Draw()
        {
            if (base.AddFlow == null)
                return;

            if (base.Visual == null)
                base.Visual = new DrawingVisual();

            DrawingContext dc = base.Visual.RenderOpen();
            if (this.points.Count >= 2)
            {
                PathGeometry geometry = this.GetRouteGeometry();
                List<Point> route = GetFlattenedPoints(geometry);
                List<double>[] jumps = this.GetJumps();
                if (jumps != null)
                {
                    geometry = this.GetRouteGeometry(jumps);
                }

                Pen pen = new Pen(base.Stroke, base.StrokeThickness);
                pen.DashStyle = base.DashStyle;
                pen.LineJoin = PenLineJoin.Round;
                pen.Freeze();
                dc.DrawGeometry(null, pen, geometry);

                // Arrow heads are drawn solid even on a dashed link.
                Pen arrowPen = new Pen(base.Stroke, base.StrokeThickness);
                arrowPen.LineJoin = PenLineJoin.Round;
                arrowPen.Freeze();
                this.DrawArrow(dc, arrowPen, this.arrowGeometryOrg, route, 0.0, true);
                this.DrawArrow(dc, arrowPen, this.arrowGeometryMid, route, 0.5, false);
                this.DrawArrow(dc, arrowPen, this.arrowGeometryDst, route, 1.0, false);

                this.DrawText(dc, route);
            }
            dc.Close();

            Rect bounds = base.Visual.ContentBounds;
            if (!bounds.IsEmpty)
            {
                base.Bounds = bounds;
            }
        }

        /// <summary>
        /// With a model, its appearance and behaviour are copied, and arrow geometries are cloned
        /// so later edits to the model do not reach this link. Ends, points and text are not
        /// copied; captions always start empty.
        /// </summary>
        private void Initialize(Link link)
        {
            this.points = new PointCollection();
            if (link != null)
            {
                base.Fill = link.Fill;
                base.Stroke = link.Stroke;
                base.StrokeThickness = link.StrokeThickness;
                base.DashStyle = link.DashStyle;
                base.Foreground = link.Foreground;
                base.FontFamily = link.FontFamily;
                base.FontSize = link.FontSize;
                base.FontStyle = link.FontStyle;
                base.FontStretch = link.FontStretch;
                base.FontWeight = link.FontWeight;
                base.FontUnderline = link.FontUnderline;
                base.FontStrikethrough = link.FontStrikethrough;
                base.BackMode = link.BackMode;
                base.Tooltip = link.Tooltip;
                base.IsHitTestVisible = link.IsHitTestVisible;
                base.IsSelectable = link.IsSelectable;
                this.lineStyle = link.LineStyle;
                this.arrowGeometryDst = (link.ArrowGeometryDst != null) ? link.ArrowGeometryDst.Clone() : null;
                this.arrowGeometryOrg = (link.ArrowGeometryOrg != null) ? link.ArrowGeometryOrg.Clone() : null;
                this.arrowGeometryMid = (link.ArrowGeometryMid != null) ? link.ArrowGeometryMid.Clone() : null;
                this.roundedCornerSize = link.RoundedCornerSize;
                this.textPlacementMode = link.TextPlacementMode;
                this.isOrientedText = link.IsOrientedText;
                this.isStretchable = link.IsStretchable;
            }
            else
            {
                base.Stroke = Brushes.Black;
                base.StrokeThickness = 1.0;
                base.IsHitTestVisible = true;
                base.IsSelectable = true;
                this.lineStyle = LineStyle.Polyline;
                this.arrowGeometryDst = null;
                this.arrowGeometryOrg = null;
                this.arrowGeometryMid = null;
                this.roundedCornerSize = 0.0;
                this.textPlacementMode = TextPlacementMode.MiddleSegment;
                this.isOrientedText = false;
                this.isStretchable = true;
            }
            base.Captions = new List<Caption>();
        }

        private void OnPointsChanged()
        {
            if (this.points.Count > 0)
            {
                Rect bounds = new Rect(this.points[0], this.points[0]);
                foreach (Point point in this.points)
                {
                    bounds.Union(point);
                }
                base.Bounds = bounds;
            }
            this.Refresh();
            if (base.AddFlow != null)
            {
                base.AddFlow.NeedLayoutUpdate = true;
            }
            this.ArrangeCaptions();
        }

        private static Pin GetPin(Node node, int index)
        {
            if ((node != null) && (node.Pins != null) && (index >= 0) && (index < node.Pins.Count))
            {
                return node.Pins[index];
            }
            return null;
        }

        /// <summary>
        /// Pins exist only once a PinAdorner has built them, so until then the anchor is computed
        /// from PinsLayout in percent of the node bounds, rotated as Pin.GetAnchorPoint does.
        /// </summary>
        private bool TryGetPinAnchor(Node node, int index, out Point anchor)
        {
            anchor = new Point();
            if (index < 0)
            {
                return false;
            }
            if ((node.Pins != null) && (index < node.Pins.Count))
            {
                anchor = node.GetPinPosition(index);
                return true;
            }
            if ((node.PinsLayout != null) && (index < node.PinsLayout.Count))
            {
                Rect bounds = node.Bounds;
                Point position = node.PinsLayout[index];
                Point point = new Point(bounds.Left + bounds.Width / 100.0 * position.X, bounds.Top + bounds.Height / 100.0 * position.Y);
                anchor = BorderPointExtractor.RotatePoint(point, BorderPointExtractor.GetCenter(bounds), node.RotationAngle);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The point the route is built from: the pin anchor, or else the node centre.
        /// </summary>
        private Point GetReferencePoint(Node node, int pinIndex)
        {
            Point anchor;
            if (this.TryGetPinAnchor(node, pinIndex, out anchor))
            {
                return anchor;
            }
            return BorderPointExtractor.GetCenter(node.Bounds);
        }

        /// <summary>
        /// End point on node for a route that goes on to toward. The outline is the node's drawn
        /// geometry (an ellipse when it has none), worked in the node's unrotated frame. An
        /// Anywhere end at the node centre has no place yet and takes the outline point nearest to
        /// toward; otherwise it is carried from lastBounds to the node's bounds, in proportion, and
        /// put on the nearest outline point, so it stays where the user dropped or set it.
        /// </summary>
        private Point GetEndPoint(Node node, int pinIndex, ConnectionMode mode, Point current, Rect lastBounds, Point toward)
        {
            Point anchor;
            if (this.TryGetPinAnchor(node, pinIndex, out anchor))
            {
                return anchor;
            }
            Rect bounds = node.Bounds;
            Point center = BorderPointExtractor.GetCenter(bounds);
            if ((bounds.Width <= 0.0) || (bounds.Height <= 0.0))
            {
                return center;
            }
            double angle = node.RotationAngle;
            PointCollection border = BorderPointExtractor.GetBorderPoints(node.BuildGeometry(node.Geometry, bounds));
            Point point;
            if ((mode == ConnectionMode.Anywhere) && (current != center))
            {
                Point target = current;
                if (!lastBounds.IsEmpty && (lastBounds.Width > 0.0) && (lastBounds.Height > 0.0))
                {
                    target = BorderPointExtractor.RotatePoint(current, BorderPointExtractor.GetCenter(lastBounds), -angle);
                    target = new Point(bounds.Left + (target.X - lastBounds.Left) / lastBounds.Width * bounds.Width, bounds.Top + (target.Y - lastBounds.Top) / lastBounds.Height * bounds.Height);
                }
                else
                {
                    target = BorderPointExtractor.RotatePoint(current, center, -angle);
                }
                point = GetNearestBorderPoint(border, target);
            }
            else if (mode == ConnectionMode.Anywhere)
            {
                point = GetNearestBorderPoint(border, BorderPointExtractor.RotatePoint(toward, center, -angle));
            }
            else
            {
                point = GetClippedBorderPoint(border, center, BorderPointExtractor.RotatePoint(toward, center, -angle));
            }
            return BorderPointExtractor.RotatePoint(point, center, angle);
        }

        /// <summary>
        /// Crossing of the segment center-target with the outline that lies nearest to target, so
        /// inner lines of a shape are passed. When target is inside, the outermost crossing of the
        /// ray from center through target, so that the route leaves on the side it heads for;
        /// center itself when there is none.
        /// </summary>
        private static Point GetClippedBorderPoint(PointCollection border, Point center, Point target)
        {
            Point result = center;
            double best = -1.0;
            double beyond = -1.0;
            Vector r = target - center;
            int count = border.Count;
            for (int i = 0; i < count; i++)
            {
                // The last edge closes the outline back to its first point.
                Point p = border[i];
                Point q = border[(i + 1) % count];
                Vector s = q - p;
                double denominator = Vector.CrossProduct(r, s);
                if (denominator == 0.0)
                {
                    continue;
                }
                Vector w = p - center;
                double t = Vector.CrossProduct(w, s) / denominator;
                double u = Vector.CrossProduct(w, r) / denominator;
                if ((t >= 0.0) && (t <= 1.0) && (u >= 0.0) && (u <= 1.0) && (t > best))
                {
                    best = t;
                    result = center + r * t;
                }
                else if ((t > 1.0) && (u >= 0.0) && (u <= 1.0) && (t > beyond))
                {
                    beyond = t;
                }
            }
            return ((best < 0.0) && (beyond > 0.0)) ? center + r * beyond : result;
        }

        private static Point GetNearestBorderPoint(PointCollection border, Point target)
        {
            Point result = target;
            double best = double.MaxValue;
            int count = border.Count;
            for (int i = 0; i < count; i++)
            {
                Point p = border[i];
                Point q = border[(i + 1) % count];
                Vector s = q - p;
                double lengthSquared = s.LengthSquared;
                double t = (lengthSquared > 0.0) ? Math.Max(0.0, Math.Min(1.0, Vector.Multiply(target - p, s) / lengthSquared)) : 0.0;
                Point point = p + s * t;
                double distance = (target - point).LengthSquared;
                if (distance < best)
                {
                    best = distance;
                    result = point;
                }
            }
            return result;
        }

        /// <summary>
        /// Bends of a reflexive link: a loop over the top right corner of the node, square for the
        /// orthogonal styles.
        /// </summary>
        private List<Point> GetLoopPoints(bool orthogonal)
        {
            Rect bounds = this.org.Bounds;
            Point center = BorderPointExtractor.GetCenter(bounds);
            double d = Math.Max(StubLength, Math.Min(bounds.Width, bounds.Height) / 2.0);
            List<Point> bends = new List<Point>();
            bends.Add(new Point(center.X, bounds.Top - d));
            if (orthogonal)
            {
                bends.Add(new Point(bounds.Right + d, bounds.Top - d));
            }
            bends.Add(new Point(bounds.Right + d, center.Y));
            return bends;
        }

        /// <summary>
        /// Bezier control points of a new link: an S curve that leaves and enters along the
        /// longer distance, halfway between the ends.
        /// </summary>
        private static List<Point> GetCurvePoints(Point a, Point b)
        {
            List<Point> bends = new List<Point>();
            if (Math.Abs(b.X - a.X) >= Math.Abs(b.Y - a.Y))
            {
                double x = (a.X + b.X) / 2.0;
                bends.Add(new Point(x, a.Y));
                bends.Add(new Point(x, b.Y));
            }
            else
            {
                double y = (a.Y + b.Y) / 2.0;
                bends.Add(new Point(a.X, y));
                bends.Add(new Point(b.X, y));
            }
            return bends;
        }

        /// <summary>
        /// Database style: a horizontal stub out of the side of each node facing the other node,
        /// joined by one straight segment.
        /// </summary>
        private List<Point> GetDatabasePoints(Point a, Point b)
        {
            double direction = (b.X >= a.X) ? 1.0 : -1.0;
            Point anchor;
            double orgHalfWidth = this.TryGetPinAnchor(this.org, this.pinOrgIndex, out anchor) ? 0.0 : this.org.Bounds.Width / 2.0;
            double dstHalfWidth = this.TryGetPinAnchor(this.dst, this.pinDstIndex, out anchor) ? 0.0 : this.dst.Bounds.Width / 2.0;
            List<Point> bends = new List<Point>();
            bends.Add(new Point(a.X + direction * (orgHalfWidth + StubLength), a.Y));
            bends.Add(new Point(b.X - direction * (dstHalfWidth + StubLength), b.Y));
            return bends;
        }

        /// <summary>
        /// Corners of a route whose segments follow pattern ('H' horizontal, 'V' vertical) from a
        /// to b. The first and last segments pass through a and b; each inner segment is spread
        /// evenly between them, or, with keep and a route of the same point count, stays where the
        /// current route has it. Example: HVH keeps the X of its vertical segment. A first or last
        /// corner that would lie inside its node moves its inner segment round both nodes,
        /// on the nearer side, so that the route leaves and enters through the outlines.
        /// </summary>
        private List<Point> GetOrthogonalPoints(Point a, Point b, string pattern, bool keep)
        {
            int segments = pattern.Length;
            keep = keep && (this.points.Count == segments + 1);
            double[] coordinate = new double[segments];
            coordinate[0] = (pattern[0] == 'H') ? a.Y : a.X;
            coordinate[segments - 1] = (pattern[segments - 1] == 'H') ? b.Y : b.X;
            int horizontalCount = 0;
            int verticalCount = 0;
            for (int s = 1; s < segments - 1; s++)
            {
                if (pattern[s] == 'H')
                    horizontalCount++;
                else
                    verticalCount++;
            }
            int horizontalIndex = 0;
            int verticalIndex = 0;
            for (int s = 1; s < segments - 1; s++)
            {
                if (pattern[s] == 'H')
                {
                    horizontalIndex++;
                    coordinate[s] = keep ? (this.points[s].Y + this.points[s + 1].Y) / 2.0 : a.Y + (b.Y - a.Y) * horizontalIndex / (horizontalCount + 1);
                }
                else
                {
                    verticalIndex++;
                    coordinate[s] = keep ? (this.points[s].X + this.points[s + 1].X) / 2.0 : a.X + (b.X - a.X) * verticalIndex / (verticalCount + 1);
                }
            }
            // The corner k joins segment k - 1 and segment k; one gives its Y, the other its X.
            Func<int, Point> corner = k => (pattern[k - 1] == 'H') ? new Point(coordinate[k], coordinate[k - 1]) : new Point(coordinate[k - 1], coordinate[k]);
            if (segments > 2)
            {
                if (IsInside(this.org.Bounds, corner(1)))
                    coordinate[1] = this.GetDetour(coordinate[1], pattern[1] == 'H');
                if (IsInside(this.dst.Bounds, corner(segments - 1)))
                    coordinate[segments - 2] = this.GetDetour(coordinate[segments - 2], pattern[segments - 2] == 'H');
            }
            List<Point> bends = new List<Point>();
            for (int k = 1; k < segments; k++)
            {
                bends.Add(corner(k));
            }
            return bends;
        }

        private static bool IsInside(Rect bounds, Point point)
        {
            return (point.X > bounds.Left) && (point.X < bounds.Right) && (point.Y > bounds.Top) && (point.Y < bounds.Bottom);
        }

        /// <summary>
        /// Place of an inner segment (a Y when horizontal) StubLength past both nodes, on the side
        /// nearer to coordinate; past the far side when the near one would be negative.
        /// </summary>
        private double GetDetour(double coordinate, bool horizontal)
        {
            Rect org = this.org.Bounds;
            Rect dst = this.dst.Bounds;
            double low = (horizontal ? Math.Min(org.Top, dst.Top) : Math.Min(org.Left, dst.Left)) - StubLength;
            double high = (horizontal ? Math.Max(org.Bottom, dst.Bottom) : Math.Max(org.Right, dst.Right)) + StubLength;
            return ((coordinate - low <= high - coordinate) && (low >= 0.0)) ? low : high;
        }

        /// <summary>
        /// The drawn line: cubic pieces for Bezier (left-over points joined straight), a curve
        /// through every point for Spline, and straight segments with RoundedCornerSize bends for
        /// the other styles.
        /// </summary>
        private PathGeometry GetRouteGeometry()
        {
            return this.GetRouteGeometry(null);
        }

        /// <summary>
        /// The drawn line with the hops of jumps (see GetJumps) on the straight-segment styles; a
        /// bend gives way to the hops next to it, so its rounding shrinks only there.
        /// </summary>
        private PathGeometry GetRouteGeometry(List<double>[] jumps)
        {
            int count = this.points.Count;
            PathFigure figure = new PathFigure();
            figure.StartPoint = this.points[0];
            figure.IsFilled = false;
            switch (this.lineStyle)
            {
                case LineStyle.Bezier:
                    {
                        int cubicCount = (count - 1) / 3 * 3;
                        if (cubicCount > 0)
                        {
                            PolyBezierSegment segment = new PolyBezierSegment();
                            for (int i = 1; i <= cubicCount; i++)
                            {
                                segment.Points.Add(this.points[i]);
                            }
                            figure.Segments.Add(segment);
                        }
                        for (int i = cubicCount + 1; i < count; i++)
                        {
                            figure.Segments.Add(new LineSegment(this.points[i], true));
                        }
                        break;
                    }
                case LineStyle.Spline:
                    {
                        // Catmull-Rom pieces, each written as a cubic Bezier.
                        for (int i = 0; i < count - 1; i++)
                        {
                            Point p0 = this.points[Math.Max(i - 1, 0)];
                            Point p1 = this.points[i];
                            Point p2 = this.points[i + 1];
                            Point p3 = this.points[Math.Min(i + 2, count - 1)];
                            figure.Segments.Add(new BezierSegment(p1 + (p2 - p0) / 6.0, p2 - (p3 - p1) / 6.0, p2, true));
                        }
                        break;
                    }
                default:
                    {
                        for (int i = 1; i < count - 1; i++)
                        {
                            Point previous = this.points[i - 1];
                            Point corner = this.points[i];
                            Point next = this.points[i + 1];
                            Vector toPrevious = previous - corner;
                            Vector toNext = next - corner;
                            // A bend takes at most half of each neighbouring segment, so bends
                            // never overlap.
                            double radius = Math.Min(this.roundedCornerSize, Math.Min(toPrevious.Length, toNext.Length) / 2.0);
                            if (jumps != null)
                            {
                                List<double> before = jumps[i - 1];
                                List<double> after = jumps[i];
                                if (before != null)
                                {
                                    radius = Math.Min(radius, toPrevious.Length - before[before.Count - 1]);
                                }
                                if (after != null)
                                {
                                    radius = Math.Min(radius, after[0]);
                                }
                                AddJumps(figure, jumps[i - 1], previous, corner);
                            }
                            if (radius > 0.0)
                            {
                                toPrevious.Normalize();
                                toNext.Normalize();
                                figure.Segments.Add(new LineSegment(corner + toPrevious * radius, true));
                                figure.Segments.Add(new QuadraticBezierSegment(corner, corner + toNext * radius, true));
                            }
                            else
                            {
                                figure.Segments.Add(new LineSegment(corner, true));
                            }
                        }
                        if (jumps != null)
                        {
                            AddJumps(figure, jumps[count - 2], this.points[count - 2], this.points[count - 1]);
                        }
                        figure.Segments.Add(new LineSegment(this.points[count - 1], true));
                        break;
                    }
            }
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>
        /// Hops along each segment of this link, or null when there are none (or the view shows
        /// no jumps): one hop where the segment crosses a straight segment of a link below this
        /// one in Items, ends that only touch left out. An entry holds the start and end
        /// distances of each hop from the start of its segment, in pairs and in order; hops that
        /// would overlap are merged into one, and a hop that would pass an end of its segment is
        /// left out. Bezier and Spline links neither jump nor are jumped over.
        /// </summary>
        private List<double>[] GetJumps()
        {
            if (!base.AddFlow.CanShowJumps || (this.lineStyle == LineStyle.Bezier) || (this.lineStyle == LineStyle.Spline))
            {
                return null;
            }
            const double epsilon = 1e-6;
            int count = this.points.Count;
            List<double>[] crossings = null;
            foreach (Item item in base.AddFlow.Items)
            {
                if (item == this)
                {
                    break;
                }
                Link link = item as Link;
                if ((link == null) || (link.lineStyle == LineStyle.Bezier) || (link.lineStyle == LineStyle.Spline))
                {
                    continue;
                }
                for (int i = 0; i < count - 1; i++)
                {
                    Point p = this.points[i];
                    Vector r = this.points[i + 1] - p;
                    for (int j = 0; j < link.points.Count - 1; j++)
                    {
                        Point q = link.points[j];
                        Vector s = link.points[j + 1] - q;
                        double denominator = Vector.CrossProduct(r, s);
                        if (denominator == 0.0)
                        {
                            continue;
                        }
                        Vector w = q - p;
                        double t = Vector.CrossProduct(w, s) / denominator;
                        double u = Vector.CrossProduct(w, r) / denominator;
                        if ((t > epsilon) && (t < 1.0 - epsilon) && (u > epsilon) && (u < 1.0 - epsilon))
                        {
                            if (crossings == null)
                            {
                                crossings = new List<double>[count - 1];
                            }
                            if (crossings[i] == null)
                            {
                                crossings[i] = new List<double>();
                            }
                            crossings[i].Add(t * r.Length);
                        }
                    }
                }
            }
            if (crossings == null)
            {
                return null;
            }
            List<double>[] jumps = new List<double>[count - 1];
            bool any = false;
            for (int i = 0; i < count - 1; i++)
            {
                if (crossings[i] == null)
                {
                    continue;
                }
                crossings[i].Sort();
                double length = (this.points[i + 1] - this.points[i]).Length;
                List<double> hops = new List<double>();
                foreach (double distance in crossings[i])
                {
                    double start = distance - JumpRadius;
                    double end = distance + JumpRadius;
                    if ((start < 0.0) || (end > length))
                    {
                        continue;
                    }
                    if ((hops.Count > 0) && (start <= hops[hops.Count - 1]))
                    {
                        hops[hops.Count - 1] = end;
                    }
                    else
                    {
                        hops.Add(start);
                        hops.Add(end);
                    }
                }
                if (hops.Count > 0)
                {
                    jumps[i] = hops;
                    any = true;
                }
            }
            return any ? jumps : null;
        }

        /// <summary>
        /// Adds the hops of the segment from start to end (start and end distances in pairs, or
        /// null): a line to each hop, then a half ellipse, a semicircle for a single crossing,
        /// bulging up, or to the left on a vertical segment.
        /// </summary>
        private static void AddJumps(PathFigure figure, List<double> hops, Point start, Point end)
        {
            if (hops == null)
            {
                return;
            }
            Vector direction = end - start;
            direction.Normalize();
            double angle = Math.Atan2(direction.Y, direction.X) * 180.0 / Math.PI;
            SweepDirection sweep = ((direction.X > 0.0) || ((direction.X == 0.0) && (direction.Y < 0.0))) ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            for (int k = 0; k < hops.Count; k += 2)
            {
                figure.Segments.Add(new LineSegment(start + direction * hops[k], true));
                Size size = new Size((hops[k + 1] - hops[k]) / 2.0, JumpRadius);
                figure.Segments.Add(new ArcSegment(start + direction * hops[k + 1], size, angle, false, sweep, true));
            }
        }

        private List<Point> GetFlattenedRoute()
        {
            return GetFlattenedPoints(this.GetRouteGeometry());
        }

        private static List<Point> GetFlattenedPoints(PathGeometry geometry)
        {
            List<Point> route = new List<Point>();
            foreach (PathFigure figure in geometry.GetFlattenedPathGeometry().Figures)
            {
                route.Add(figure.StartPoint);
                foreach (PathSegment segment in figure.Segments)
                {
                    PolyLineSegment polyline = segment as PolyLineSegment;
                    if (polyline != null)
                    {
                        route.AddRange(polyline.Points);
                    }
                    else if (segment is LineSegment)
                    {
                        route.Add((segment as LineSegment).Point);
                    }
                }
            }
            return route;
        }

        /// <summary>
        /// Point at fraction t of the length of route and the unit direction of the piece it lies
        /// on. Pieces of zero length are passed over, so a route that ends on a doubled point
        /// still has a direction there; outside 0..1 the first or last piece is extended.
        /// </summary>
        private static Point GetRoutePosition(List<Point> route, double t, out Vector direction)
        {
            double length = 0.0;
            int lastPiece = -1;
            for (int i = 1; i < route.Count; i++)
            {
                double pieceLength = (route[i] - route[i - 1]).Length;
                if (pieceLength > 0.0)
                {
                    length += pieceLength;
                    lastPiece = i;
                }
            }
            double distance = t * length;
            for (int i = 1; i < route.Count; i++)
            {
                Vector piece = route[i] - route[i - 1];
                double pieceLength = piece.Length;
                if (pieceLength == 0.0)
                {
                    continue;
                }
                if ((distance <= pieceLength) || (i == lastPiece))
                {
                    direction = piece / pieceLength;
                    return route[i - 1] + piece * (distance / pieceLength);
                }
                distance -= pieceLength;
            }
            direction = new Vector();
            return route[route.Count - 1];
        }

        /// <summary>
        /// Draws arrow at the given fraction of the route, its tip on the route and pointing along
        /// it (backwards out of the origin end when reverse), filled with Fill.
        /// </summary>
        private void DrawArrow(DrawingContext dc, Pen pen, Geometry arrow, List<Point> route, double fraction, bool reverse)
        {
            if (arrow == null)
                return;

            Vector direction;
            Point point = GetRoutePosition(route, fraction, out direction);
            double angle = Math.Atan2(direction.Y, direction.X) * 180.0 / Math.PI;
            if (reverse)
            {
                angle += 180.0;
            }
            Rect bounds = arrow.Bounds;
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(new TranslateTransform(-bounds.Right, -(bounds.Top + bounds.Height / 2.0)));
            transform.Children.Add(new RotateTransform(angle));
            transform.Children.Add(new TranslateTransform(point.X, point.Y));
            dc.PushTransform(transform);
            dc.DrawGeometry(base.Fill, pen, arrow);
            dc.Pop();
        }

        /// <summary>
        /// The text is centred on the middle of the middle segment (MiddleSegment, on the
        /// straight-segment styles) or on the middle of the route (MiddleLine, and the curves).
        /// IsOrientedText turns it to the angle of the route there, kept upright; BackMode Opaque
        /// fills its box with Fill first.
        /// </summary>
        private void DrawText(DrawingContext dc, List<Point> route)
        {
            string text = base.Text;
            if (string.IsNullOrEmpty(text))
                return;

            Point anchor;
            double angle;
            bool isCurve = (this.lineStyle == LineStyle.Bezier) || (this.lineStyle == LineStyle.Spline);
            if ((this.textPlacementMode == TextPlacementMode.MiddleSegment) && !isCurve)
            {
                int index = (this.points.Count - 2) / 2;
                Point start = this.points[index];
                Point end = this.points[index + 1];
                anchor = new Point((start.X + end.X) / 2.0, (start.Y + end.Y) / 2.0);
                angle = Math.Atan2(end.Y - start.Y, end.X - start.X) * 180.0 / Math.PI;
            }
            else
            {
                Vector direction;
                anchor = GetRoutePosition(route, 0.5, out direction);
                angle = Math.Atan2(direction.Y, direction.X) * 180.0 / Math.PI;
            }

            Typeface typeface = new Typeface(base.FontFamily, base.FontStyle, base.FontWeight, base.FontStretch);
            FormattedText formattedText = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight, typeface, base.FontSize, base.Foreground);
            if ((base.FontUnderline == true) || (base.FontStrikethrough == true))
            {
                TextDecorationCollection decorations = new TextDecorationCollection();
                if (base.FontUnderline == true)
                {
                    decorations.Add(TextDecorations.Underline);
                }
                if (base.FontStrikethrough == true)
                {
                    decorations.Add(TextDecorations.Strikethrough);
                }
                formattedText.SetTextDecorations(decorations);
            }

            if (this.isOrientedText)
            {
                if (angle > 90.0)
                    angle -= 180.0;
                else if (angle <= -90.0)
                    angle += 180.0;
                dc.PushTransform(new RotateTransform(angle, anchor.X, anchor.Y));
            }
            Rect textBounds = new Rect(anchor.X - formattedText.Width / 2.0, anchor.Y - formattedText.Height / 2.0, formattedText.Width, formattedText.Height);
            if (base.BackMode == BackMode.Opaque)
            {
                dc.DrawRectangle(base.Fill, null, textBounds);
            }
            dc.DrawText(formattedText, textBounds.TopLeft);
            if (this.isOrientedText)
            {
                dc.Pop();
            }
        }
    }
}

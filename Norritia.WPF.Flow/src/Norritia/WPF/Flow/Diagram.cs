/*
 * Hosts a graph of nodes and links inside a single child DrawingVisual, whose children are Node
 * and Link items drawn in list order, and turns left-button input into selection, moving, panning,
 * rubber-band, zoom and node-creation gestures. DoMouseDown classifies each press into a
 * DragSelectAction. Once the pointer passes an 8-unit threshold, DoMouseMove(Point) calls
 * BeginMoving and then shifts the selected nodes and their link points on each step; DoMouseUp or
 * a lost capture calls EndMoving to submit the collected move tasks as one undo record. While a
 * drag is outside the ScrollViewer's visible area, a DispatcherTimer scrolls the view and replays
 * the move by the scroll step. Adding, removing and reordering children go through the owning
 * control's TaskManager, and grid drawing and snapping scale the owner's grid size by its zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Diagram displays a graph containing nodes and links.
    /// </summary>
    public class Diagram : FrameworkElement
    {
        /// <summary>
        /// Default grid step of 16 device-independent units, with the Y constant below as its
        /// vertical counterpart; both are shared with the rest of the assembly.
        /// </summary>
        internal const double constDefXGrid = 16.0;
        internal const double constDefYGrid = 16.0;

        /// <summary>
        /// Auto-scroll direction that OnTimerScroll chooses for one axis. The horizontal field
        /// takes Right or Left, the vertical field Down or Up, and None leaves that axis still.
        /// </summary>
        enum ScrollDirection
        {
            None = 0,
            Down = 1,
            Up = 2,
            Right = 3,
            Left = 4
        }

        /// <summary>
        /// Kind of left press, set by DoMouseDown from three facts: whether nothing, a link or a
        /// node was hit, whether that item was already selected, and whether Ctrl or Shift made it
        /// a multi-selection press. DoMouseUp checks for SelectedNodeClick to decide whether to arm
        /// the delayed in-place edit.
        /// </summary>
        enum DragSelectAction
        {
            EmptyClick = 0,
            EmptyClickMulti = 1,
            NodeClick = 2,
            SelectedNodeClick = 3,
            NodeClickMulti = 4,
            SelectedNodeClickMulti = 5,
            LinkClick = 6,
            SelectedLinkClick = 7,
            LinkClickMulti = 8,
            SelectedLinkClickMulti = 9
        }

        internal enum SelectionType
        {
            None = 0,
            Rubberband = 1,
            Pan = 2,
            Zoom = 3,
        }

        /// <summary>
        /// Owning control that supplies zoom, grid settings, permission flags, the selection list,
        /// the TaskManager and the ScrollViewer. Mouse handling, moving, z-order and add/remove use
        /// it without a null test, so it must be assigned before they run.
        /// </summary>
        internal AddFlow m_parent;
        /// <summary>
        /// Result slot for hit testing: HitTestSelect clears it, MyHitTestResult writes the first
        /// matching item into it, and HitTestSelect then returns it.
        /// </summary>
        Item mouseHit;
        /// <summary>
        /// Start threshold: a drag begins once the pointer has moved 8 units or more from the press
        /// point on either axis. It can use the const declared below because C# resolves constants
        /// at compile time, whatever their declaration order.
        /// </summary>
        private static Size moveStartDist = new Size(constMoveStartDist, constMoveStartDist); // minimal distance for move event
        const double constMoveStartDist = 8.0;
        /// <summary>
        /// Tiled brush built by RefreshGridBrush and painted by DrawGrid; until RefreshGridBrush
        /// has run it is null and DrawGrid paints nothing.
        /// </summary>
        Brush gridBrush;
        DragSelectAction dragaction;
        /// <summary>
        /// Unzoomed content bounds from the previous MeasureOverride; OnDiagramBoundsChanged fires
        /// only when a new measure yields different bounds. Because it starts at (0,0,0,0), an
        /// empty diagram raises no change on its first measure.
        /// </summary>
        Rect lastBounds = new Rect();
        /// <summary>
        /// Union of the moved nodes' bounds and some link bounds, recomputed after each move step
        /// and used by the next step to stop the group at the left and top edges. It starts as
        /// Rect.Empty, whose Left and Top are positive infinity, so a step taken before any union
        /// exists is not clamped.
        /// </summary>
        Rect rubberbandRect = Rect.Empty; // Bounds of the moved nodes
        /// <summary>
        /// Connection adorner shown over a node that can start or receive a link. While the pointer
        /// stays within its connector's bounds, HitTestSelect keeps returning that adorner's node.
        /// </summary>
        internal AddFlow.HitX hitX;
        /// <summary>
        /// Text-editing adorner; it is non-null while an edit opened by EditNode is in progress,
        /// and EditNode opens no second edit while it is set.
        /// </summary>
        internal AddFlow.AdornerText nodeAdorner;
        /// <summary>
        /// True from a press until the pointer first passes the start threshold; a release while it
        /// is still true counts as a click rather than a drag.
        /// </summary>
        bool mouseFirstDrag = false;
        /// <summary>
        /// Press position in this element's coordinates, never snapped; the drag threshold is
        /// measured from it.
        /// </summary>
        System.Windows.Point mouseStart;
        /// <summary>
        /// Last position already applied to the selection, snapped when GridSnap is on; each move
        /// step is the difference between the new point and this one.
        /// </summary>
        System.Windows.Point dragStart;
        /// <summary>
        /// Set by a press that may move the selection; only while it is set do mouse moves and
        /// scroll-timer ticks shift nodes.
        /// </summary>
        bool dragging;
        /// <summary>
        /// True when the latest left-button release came more than 1000 ms after the one before it.
        /// </summary>
        bool isSingleClick;
        /// <summary>
        /// Cleared by every press and set from m_parent.IsMoveBlocked, both in BeginMoving and
        /// after each move step.
        /// </summary>
        bool moveBlocked;
        /// <summary>
        /// Node of the latest node press, or the node whose edit is open; TimerEditOnTick edits it
        /// and EndEditNode clears it. Presses on links or on empty space leave it unchanged.
        /// </summary>
        Node _Node;
        /// <summary>
        /// One-shot request for jump layout: Diagram_LayoutUpdated clears it and runs linkOnJump
        /// once, so another run needs the flag set to true again.
        /// </summary>
        internal bool bLinkOnJump = true;
        internal LinkOnJump linkOnJump = new LinkOnJump();
        /// <summary>
        /// Filter read by MyHitTestResult; HitTestSelect stores its mode argument here before it
        /// starts the hit test.
        /// </summary>
        ItemSet hitMode = ItemSet.SelectableItems;
        /// <summary>
        /// One-shot delay of 510 ms between a qualifying click on a selected node and the start of
        /// in-place editing; DoMouseUp starts it and its own tick stops it.
        /// </summary>
        DispatcherTimer TimerEdit = new DispatcherTimer();
        /// <summary>
        /// Drives auto-scroll while a drag is outside the visible area; OnTimerScroll starts it and
        /// OffTimerScroll stops it.
        /// </summary>
        DispatcherTimer TimerScroll = new DispatcherTimer();
        // TimerScroll delay
        private int[] timerDelay = { (int)ScrollTimerDelay.First,
                                               (int)ScrollTimerDelay.Second };
        /// <summary>
        /// Auto-scroll intervals in milliseconds: the first tick waits 300 and later ticks wait 50.
        /// </summary>
        enum ScrollTimerDelay
        {
            First = 300,
            Second = 50
        }
        /// <summary>
        /// One-based position in timerDelay of the interval in use. OnTimerScroll sets it to 1 (300
        /// ms), the first ScrollOnTick moves it to 2 (50 ms), and after that it stays at the array
        /// length.
        /// </summary>
        int timerCounter;
        ScrollDirection scrollHorisontalDirection = ScrollDirection.None;
        ScrollDirection scrollVerticalDirection = ScrollDirection.None;
        /// <summary>
        /// Scroll step per tick, half the system icon size on each axis, so 32-unit icons give 16
        /// units per tick.
        /// </summary>
        Size deltaSDist = new Size(SystemParameters.IconWidth / 2, SystemParameters.IconHeight / 2);
        /// <summary>
        /// Timestamp in milliseconds of the previous left-button release, compared with the next
        /// release.
        /// </summary>
        int timerLastTick;
        /// <summary>
        /// Handler subscribed to TimerScroll.Tick, kept so that OffTimerScroll can unsubscribe the
        /// same delegate.
        /// </summary>
        System.EventHandler TimerScrollTick;

        /// <summary>
        /// Pan origin: the pointer position in ScrollViewer coordinates and the scroll offsets at
        /// the press. Each pan move is applied relative to these values, not to the previous move.
        /// </summary>
        System.Windows.Point panStart;
        double panX;
        double panY;

        /// <summary>
        /// Root of the drawing. Its Children hold the Node and Link visuals, and their order is the
        /// z-order: later children are drawn over earlier ones and are found first by hit testing.
        /// </summary>
        public DrawingVisual Visual { get; internal set; }

        #region Constructor Diagram()
        /// <summary>
        /// Constructor for diagram
        /// </summary>
        public Diagram()
        {
            // Visual is registered as this element's only visual child; VisualChildrenCount and
            // GetVisualChild report it so that WPF renders and hit-tests the items beneath it.
            this.Loaded += OnLoaded;
            Visual = new DrawingVisual();
            LayoutUpdated += Diagram_LayoutUpdated;

            this.AddVisualChild(Visual);
            TimerEdit.Tick += TimerEditOnTick;
            TimerEdit.Interval = TimeSpan.FromMilliseconds(510);
        }
        #endregion

        #region OnLoaded
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Resets the root's own drawing to the current size, then requests a new measure so
            // that MeasureOverride computes the scrollable size from the loaded items.
            RefreshDrawing(
                 new Rect(0, 0, this.ActualWidth, this.ActualHeight)
            );
            this.InvalidateMeasure();
        }
        #endregion

        #region Diagram_LayoutUpdated
        private void Diagram_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs after every layout pass once an owner is attached. Jump layout runs once per
            // request flag. Each link marked bNeedPointsUpdate has that flag cleared before
            // UpdatePoints, so the link is recomputed once per request.
            if (m_parent == null) return;
            // Lazy query that the loop below enumerates again, so it reflects the children present
            // at each enumeration.
            IEnumerable<Link> links = Visual.Children.OfType<Link>();
            if (m_parent.CanShowJumps)
            {
                if (bLinkOnJump)
                {
                    bLinkOnJump = false;
                    linkOnJump.PerformLayout(links);
                }
            }
            foreach (Link link in links)
            {
                if (link.bNeedPointsUpdate)
                {
                    link.bNeedPointsUpdate = false;
                    link.UpdatePoints(this.m_parent.LinkSelectionAreaWidth);
                }
            }
        }
        #endregion

        #region TimerScrollOnTick Event Handler
        // TimerScroll event handler
        private void TimerScrollOnTick(object sender, EventArgs args)
        {
            if (dragging)
            {
                // While the drag stays outside the view, each tick scrolls by one step and moves
                // the selection as if the pointer had moved that far from the last applied
                // position. With dragStart (100,50) and a 16-unit step to the right, the selection
                // moves to (116,50).
                System.Windows.Point p = this.ScrollOnTick(true);
                System.Windows.Point pos = new System.Windows.Point(dragStart.X + p.X, dragStart.Y + p.Y);
                this.DoMouseMove(pos);
            }
        }
        #endregion

        #region TimerEditOnTick Event Handler
        private void TimerEditOnTick(object sender, EventArgs args)
        {
            // The timer is stopped first so the edit opens at most once per start; a node that is
            // no longer editable at that moment is left alone.
            this.TimerEdit.Stop();
            if (_Node != null)
            {
                if (_Node.IsEditable)
                {
                    EditNode(_Node);
                }
            }
        }
        #endregion

        #region Protected
        #region VisualChildrenCount Property
        protected override int VisualChildrenCount
        {
            get
            {
                // The root drawing visual is the only child, so GetVisualChild does not consult
                // its index argument.
                return 1;
            }
        }
        #endregion

        #region GetVisualChild
        protected override Visual GetVisualChild(int index)
        {
            return Visual;
        }
        #endregion

        #region MeasureOverride
        protected override Size MeasureOverride(Size availableSize)
        {
            // Starting from a zero rectangle at the origin makes the union include (0,0), so the
            // measured area reaches from the origin to the furthest item.
            Rect newBounds = new Rect();
            newBounds.Union(Visual.DescendantBounds);

            Size resizeDiagram = newBounds.Size;

            // Infinite bounds produce a zero desired size instead of an infinite one.
            if (double.IsInfinity(resizeDiagram.Width) || double.IsInfinity(resizeDiagram.Height))
            {
                return new Size(0, 0);
            }

            if (m_parent == null)
                return resizeDiagram;

            // The size is scaled by zoom and padded by one viewport, or by this element's own size
            // when there is no ScrollViewer, so content can scroll a full view past its right and
            // bottom edges. Example: items spanning 400×300 at zoom 2 with an 800×600 viewport
            // give 1600×1200.
            resizeDiagram.Width = resizeDiagram.Width * m_parent.Zoom;
            resizeDiagram.Height = resizeDiagram.Height * m_parent.Zoom;
            ScrollViewer sv = m_parent.ScrollViewer;
            if (sv != null)
            {
                resizeDiagram.Width = resizeDiagram.Width + sv.ViewportWidth;
                resizeDiagram.Height = resizeDiagram.Height + sv.ViewportHeight;
            }
            else
            {
                resizeDiagram.Width = resizeDiagram.Width + ActualWidth;
                resizeDiagram.Height = resizeDiagram.Height + ActualHeight;
            }

            // The root's own drawing is resized to the new desired size before that size is
            // returned.
            RefreshDrawing(new Rect(resizeDiagram));
            // The change test compares unzoomed bounds, so zooming alone does not raise
            // OnDiagramBoundsChanged.
            if (!newBounds.Equals(lastBounds))
            {
                this.m_parent.OnDiagramBoundsChanged();
                lastBounds = newBounds;
            }

            return resizeDiagram;
        }
        #endregion

        #region OnRender
        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The background and then the grid fill the whole render size. Items live in the child
            // visual, which WPF draws above this content. Without an owner nothing is painted.
            if (m_parent != null)
            {
                drawingContext.DrawRectangle(m_parent.Background, null, new System.Windows.Rect(RenderSize));
                if (m_parent.GridDraw)
                {
                    DrawGrid(drawingContext, new System.Windows.Rect(RenderSize));
                }
            }
        }
        #endregion

        #region DiagramMouseEvent Functions
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Hides any tooltip left by the hover hit test in HitTestSelect.
            TooltipHelper.Show(null, null);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Ignore branches called by event happening in a child VisualElement
            if (e.Source == this)
            { // prevents sending event from all the diagram visual elements
                this.DoMouseDown(e);
            }
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Ignore branches called by event happening in a child VisualElement
            if (e.Source == this)
            { // prevents sending event from all the diagram visual elements
                this.DoMouseMove(e);
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The click gap is measured on every release, including releases that the source check
            // below filters out. Example: releases at 5000 and 5600 ms give a gap of 600, so
            // isSingleClick becomes false.
            int now = e.Timestamp;
            this.isSingleClick = now - this.timerLastTick > 1000;
            this.timerLastTick = now;
            base.OnMouseLeftButtonUp(e);
            // Ignore branches called by event happening in a child VisualElement
            if (e.Source == this)
            { // prevents sending event from all the diagram visual elements
                this.DoMouseUp(e);
            }
        }

        protected override void OnLostMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            // An in-progress move is finished only when the left button is still down and the drag
            // has passed its start threshold; the view is repainted either way.
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                base.OnLostMouseCapture(e);
                if (this.mouseFirstDrag == false)
                {
                    if (this.m_parent.IsMovingNode == true)
                    {
                        this.EndMoving();
                    }
                }
            }
            this.InvalidateVisual();
        }
        #endregion
        #endregion

        #region DoMouseDown
        private void DoMouseDown(MouseButtonEventArgs e)
        {
            // Each press starts with all gesture state cleared. The local flags below record which
            // gesture this press starts, and at most one of them is acted on.
            dragging = false;
            bool MoveSelectedNode = false;
            bool CreateNode = false;
            bool RubberRectangle = false;
            bool PanScroll = false;
            bool ZoomScroll = false;
            // Ctrl or Shift counts only when the owner allows multi-selection.
            bool multiSelection = this.m_parent.CanMultiSelect && (IsControlKeyDown || IsShiftKeyDown);

            this.mouseFirstDrag = true; // Setting the flag used to detect whether this is the first drag after a click in Diagram

            this.m_parent.IsMovingNode = false;
            this.moveBlocked = false;
            this.m_parent.IsCreatingNode = false;
            this.m_parent.IsPanning = false;
            this.m_parent.IsSelecting = false;
            mouseStart = e.GetPosition(this);
            dragStart = mouseStart;
            if (this.m_parent.GridSnap == true)
            {
                // Only the drag origin is snapped; mouseStart stays raw for the threshold test and
                // the hit test.
                dragStart = SnapPointToGrid(dragStart);
            }

            // An unselectable item can be hit when IsUnselectableItemHitable is set, but the
            // IsSelectable test below then treats the press as a click on empty space.
            ItemSet hitmode = this.m_parent.IsUnselectableItemHitable ? ItemSet.Items : ItemSet.SelectableItems;
            Item tempMouseHit = this.HitTestSelect(mouseStart, hitmode);
            if (tempMouseHit != null && tempMouseHit.IsSelectable)
            {// there is something interessting clicked
                if (tempMouseHit is Link)
                {
                    if (tempMouseHit.IsSelected)
                    {
                        dragaction = multiSelection ? DragSelectAction.SelectedLinkClickMulti : DragSelectAction.SelectedLinkClick;
                    }
                    else
                    {
                        dragaction = multiSelection ? DragSelectAction.LinkClickMulti : DragSelectAction.LinkClick;
                    }
                }
                else
                {
                    if (tempMouseHit.IsSelected)
                    {
                        dragaction = multiSelection ? DragSelectAction.SelectedNodeClickMulti : DragSelectAction.SelectedNodeClick;
                    }
                    else
                    {
                        dragaction = multiSelection ? DragSelectAction.NodeClickMulti : DragSelectAction.NodeClick;
                    }
                    // Kept for the delayed edit that DoMouseUp may arm.
                    _Node = tempMouseHit as Node;
                }
            }
            else
            { // nothing interesting hit
                dragaction = multiSelection ? DragSelectAction.EmptyClickMulti : DragSelectAction.EmptyClick;
            }

            // EmptyClickMulti has no case, so a Ctrl or Shift press on empty space keeps the
            // selection and starts no gesture.
            switch (dragaction)
            {
                // Empty space drops the selection, and MouseSelection picks the gesture. None
                // creates a node only when CanDrawNode is set, and any value other than None, Pan
                // or Zoom draws a rubber band.
                case DragSelectAction.EmptyClick:
                    this.UnselectAll();
                    if (this.m_parent.MouseSelection == MouseSelection.None)
                    {
                        if (this.m_parent.CanDrawNode == true)
                        {
                            CreateNode = true;
                        }
                    }
                    else if (this.m_parent.MouseSelection == MouseSelection.Pan)
                    {
                        PanScroll = true;
                    }
                    else if (this.m_parent.MouseSelection == MouseSelection.Zoom)
                    {
                        ZoomScroll = true;
                    }
                    else
                    {
                        RubberRectangle = true;
                    }
                    break;
                case DragSelectAction.LinkClick:
                    this.UnselectAll();
                    if (tempMouseHit != null)
                    {
                        tempMouseHit.IsSelected = true;
                    }
                    break;
                // An unselected node becomes the only selection. It can be dragged when moving is
                // allowed and the node can move on at least one axis.
                case DragSelectAction.NodeClick:
                    this.UnselectAll();
                    if (tempMouseHit != null)
                    {
                        tempMouseHit.IsSelected = true;
                    }
                    if (tempMouseHit != null)
                    {
                        Node node = (Node)tempMouseHit;
                        if (this.m_parent.CanMoveNode == true && (node.IsXMoveable || node.IsYMoveable))
                        {
                            MoveSelectedNode = true;
                        }
                    }
                    break;
                // An already selected node keeps the selection, so dragging moves every selected
                // node together when moving is allowed.
                case DragSelectAction.SelectedNodeClick:
                    if (tempMouseHit != null)
                    {
                        Node node = (Node)tempMouseHit;
                        if (this.m_parent.CanMoveNode == true && (node.IsXMoveable || node.IsYMoveable))
                        {
                            MoveSelectedNode = true;
                        }
                    }
                    break;
                // For a selected link, when moving is allowed, a drag moves whatever nodes are
                // selected; the link itself moves only through its ends.
                case DragSelectAction.SelectedLinkClick:
                    if (this.m_parent.CanMoveNode == true)
                    {
                        MoveSelectedNode = true;
                    }
                    break;
                // Multi-selection presses only toggle the hit item and start no drag.
                case DragSelectAction.NodeClickMulti:
                case DragSelectAction.SelectedNodeClickMulti:
                case DragSelectAction.LinkClickMulti:
                case DragSelectAction.SelectedLinkClickMulti:
                    if (tempMouseHit != null)
                    {
                        tempMouseHit.IsSelected = !tempMouseHit.IsSelected;
                    }
                    break;
            }

            if (MoveSelectedNode == true)
            {
                // Capturing the mouse keeps move and release events arriving after the pointer
                // leaves the element.
                this.CaptureMouse();
                this.dragging = true;
            }
            else if (CreateNode == true)
            {
                this.StartCreating(mouseStart);
            }
            else if (RubberRectangle == true)
            {
                this.StartRubberband(mouseStart);
            }
            else if (PanScroll == true)
            {
                // Panning needs the owner's ScrollViewer. The hand cursor appears only when the
                // extent exceeds the viewport on some axis, that is, when there is room to scroll.
                this.m_parent.IsPanning = true;
                this.CaptureMouse();
                panStart = e.GetPosition(m_parent.ScrollViewer);
                panX = m_parent.ScrollViewer.HorizontalOffset;
                panY = m_parent.ScrollViewer.VerticalOffset;
                this.m_parent.Diagram.Cursor =
                     m_parent.ScrollViewer.ExtentWidth > m_parent.ScrollViewer.ViewportWidth ||
                     m_parent.ScrollViewer.ExtentHeight > m_parent.ScrollViewer.ViewportHeight ?
                     Cursors.Hand : Cursors.Arrow;
            }
            else if (ZoomScroll == true)
            {
                this.StartZooming(mouseStart);
            }
        }
        #endregion

        #region When mouse button is clicked set mouseAdorner and zoomAdorner
        private void StartRubberband(System.Windows.Point point)
        {
            // Each of the three Start methods adds one adorner at the press point to this
            // element's adorner layer, and does nothing when no layer is found.
            System.Windows.Documents.AdornerLayer adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                AddFlow.AdornerSelect mouseAdorner = new AddFlow.AdornerSelect(this, point);
                if (mouseAdorner != null)
                {
                    adornerLayer.Add(mouseAdorner);
                } // if a
            } // if adornerLayer !=  null
        }

        private void StartZooming(System.Windows.Point point)
        {
            System.Windows.Documents.AdornerLayer adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                AddFlow.AdornerZoom zoomAdorner = new AddFlow.AdornerZoom(this, point);
                if (zoomAdorner != null)
                {
                    adornerLayer.Add(zoomAdorner);
                } // if a
            } // if adornerLayer !=  null
        }

        private void StartCreating(System.Windows.Point point)
        {
            System.Windows.Documents.AdornerLayer adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                AddFlow.AdornerRectangle mouseAdorner = new AddFlow.AdornerRectangle(this, point);
                if (mouseAdorner != null)
                {
                    adornerLayer.Add(mouseAdorner);
                } // if a
            } // if adornerLayer !=  null
        }
        #endregion

        #region DoMouseMove
        private void DoMouseMove(MouseEventArgs e)
        {
            // Panning moves the scroll offsets opposite to the pointer, relative to the pan start;
            // both branches of each conditional reduce to panStart minus the current position.
            // Example: an offset of 100 and a drag 30 units to the right scroll to 70, so the
            // content follows the pointer.
            if (m_parent.IsPanning)
            {
                ScrollViewer scrollView = m_parent.ScrollViewer;
                System.Windows.Point start = e.GetPosition(scrollView);

                double xOffset = start.X > panStart.X ? -(start.X - panStart.X) : panStart.X - start.X;
                double yOffset = start.Y > panStart.Y ? -(start.Y - panStart.Y) : panStart.Y - start.Y;

                scrollView.ScrollToHorizontalOffset(panX + xOffset);
                scrollView.ScrollToVerticalOffset(panY + yOffset);
            }
            else
            {
                System.Windows.Point point = e.GetPosition(this);

                ItemSet hitmode = m_parent.IsUnselectableItemHitable ? ItemSet.Items : ItemSet.SelectableItems;
                // Hit testing on every move keeps the tooltip and the connection adorner current,
                // whatever gesture is running.
                Item tempMouseHit = this.HitTestSelect(point, hitmode);

                if (this.dragging)
                {
                    if (Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        // A drag starts only after the pointer has moved 8 or more units on at
                        // least one axis: a move of (5,7) from the press is ignored, while (8,0)
                        // starts the drag.
                        if (this.mouseFirstDrag)
                        {
                            if (Math.Abs(point.X - mouseStart.X) < moveStartDist.Width)
                            {    // Threshold for drag movement X-axis
                                if (Math.Abs(point.Y - mouseStart.Y) < moveStartDist.Height)
                                {    // Threshold for drag movement Y-axis, below it the drag does not start yet
                                    return;
                                }
                            }
                            this.mouseFirstDrag = false;
                        }
                        // OnTimerScroll returns true while the pointer is outside the visible
                        // area, and the timer then moves the selection, so no direct move happens.
                        // Without a ScrollViewer it returns false and every move is applied here.
                        if (!this.OnTimerScroll(new EventHandler(this.TimerScrollOnTick)))
                        {
                            this.DoMouseMove(point);
                        }
                    }// In case button is pressed
                }   // In case dragging is true
            }
        }   // End void DoMouseMove
        #endregion

        #region DoMouseUp
        private void DoMouseUp(MouseButtonEventArgs e)
        {
            // Ending a pan restores the arrow cursor and releases capture; no edit timer is
            // started.
            if (m_parent.IsPanning)
            {
                this.Cursor = Cursors.Arrow;
                m_parent.IsPanning = false;
                this.ReleaseMouseCapture();
            }
            else
            {
                // A move is closed only if the drag passed its threshold and moving actually
                // began.
                if (this.mouseFirstDrag == false)
                {
                    if (this.m_parent.IsMovingNode == true)
                    {
                        this.EndMoving();
                    }
                }
                this.ReleaseMouseCapture();
                // The delayed edit is armed only for a plain press on an already selected node
                // that did not turn into a drag. The release must not be the second click of a
                // double-click, and the previous release must be more than a second earlier.
                if (m_parent.CanEditNode && this.dragaction == DragSelectAction.SelectedNodeClick && this.mouseFirstDrag)
                {
                    if (e.ClickCount != 2 && this.isSingleClick)
                    {
                        TimerEdit.Start();
                    }
                }

                this.InvalidateVisual();
            }
        }
        #endregion

        #region Moving of the selected nodes
        private void BeginMoving()
        {
            // The block test runs once here at the start point; DoMouseMove(Point) repeats it
            // after each step.
            this.moveBlocked = this.m_parent.IsMoveBlocked(this.dragStart);
            this.m_parent.IsMovingNode = true;
            // Lazy query over the current selection, enumerated by both passes below.
            IEnumerable<Node> nodes = this.m_parent.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
            {
                // Each node's bounds before the move are captured only while recording, for
                // EndMoving to submit.
                if (this.m_parent.TaskManager.IsRecording)
                {
                    node.MoveTask = new MoveNodeAction(this.m_parent, node, node.GetBounds());
                }
                // First pass: flag every link attached to any selected node.
                foreach (Link link in node.Links)
                {
                    link.bMove = true;
                }
            }
            // Second pass: a link with both ends selected is marked bMoveDone so that later steps
            // translate it whole. Each flagged link gets a MoveLinkAction and its flag is cleared
            // at once, so a link reached from both of its nodes gets just one action.
            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    if (link.Org.IsSelected)
                    {
                        if (link.Dst.IsSelected)
                        {
                            link.bMoveDone = true;
                        }
                    }
                    if (link.bMove)
                    {
                        link.MoveTask = new MoveLinkAction(this.m_parent, link);
                        link.bMove = false;
                    }
                }
            }
        }

        private void DoMouseMove(System.Windows.Point point)
        {
            // Once IsMoveBlocked has answered true for the latest position, further moves are
            // ignored until the next press clears the flag.
            if (moveBlocked)
            {
                return;
            }
            // Snapping happens before the delta is taken, so with GridSnap on the selection moves
            // in whole grid steps.
            if (this.m_parent.GridSnap)
            {
                point = this.SnapPointToGrid(point);
            }
            // The first step after the threshold only begins moving. dragStart is set to this
            // point, so the delta is zero and the distance covered before the threshold is not
            // applied. Example: for a press at (100,0) and a threshold crossing at (108,0), the
            // nodes follow only the moves made after (108,0).
            if (!this.m_parent.IsMovingNode)
            {
                dragStart = point;
                this.BeginMoving();
            }
            // bMove serves as a per-step marker, so it is first cleared on every link of the
            // selection.
            IEnumerable<Node> nodes = this.m_parent.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    link.bMove = false;
                }
            }
            // Pointer movement becomes diagram units by dividing by zoom: at zoom 2, a 20-unit
            // move shifts the nodes by 10.
            double zoom = this.m_parent.Zoom;
            double v1 = (point.X - this.dragStart.X) / zoom;
            double v2 = (point.Y - this.dragStart.Y) / zoom;
            this.dragStart = point;
            // Keeps the moved group from crossing the left or top edge. With the group's left at 5
            // and v1 of -12, v1 becomes -5 and the left edge stops at 0.
            if (this.rubberbandRect.Left + v1 < 0d)
            {
                v1 -= this.rubberbandRect.Left + v1;
            }
            if (this.rubberbandRect.Top + v2 < 0d)
            {
                v2 -= this.rubberbandRect.Top + v2;
            }
            Diagram diagram = this.m_parent.Diagram;
            if (v1 != 0d || v2 != 0d)
            {
                foreach (Node node in nodes)
                {
                    Rect r4 = node.GetBounds();
                    double v11 = (node.IsXMoveable == true) ? v1 : 0;    // only moves selected nodes if they are set to moveable in the parameter setup
                    double v12 = (node.IsYMoveable == true) ? v2 : 0;    // only moves selected nodes if they are set to moveable in the parameter setup
                    r4.Offset(v11, v12);
                    // The new top-left goes to RawLocation and SetBoundsIn refreshes the node's
                    // bounds in the diagram; a selected node with an align object then runs
                    // DoAlign.
                    node.RawLocation = r4.TopLeft;
                    node.SetBoundsIn(diagram);
                    if (node.IsSelected && node.align != null)
                    {
                        node.align.DoAlign(this.m_parent);
                    }
                    // Marks the node's links as still needing this step's point update.
                    foreach (Link link in node.Links)
                    {
                        link.bMove = true;
                    }
                }
                foreach (Node node in nodes)
                {
                    double dl_xOffset = (node.IsXMoveable == true) ? v1 : 0;    // only moves relative distance if the node are set to moveable in the parameter setup
                    double dl_yOffset = (node.IsYMoveable == true) ? v2 : 0;    // only moves relative distance if the node are set to moveable in the parameter setup
                    // A link with both ends selected is translated whole once per step: it is
                    // shifted when first reached and its bMove flag cleared, so the second end
                    // node skips it. Other links move only their end at this node, and only when
                    // that end's connection mode is not Default.
                    foreach (Link link in node.Links)
                    {
                        PointCollection points = link.Points;
                        if (link.bMoveDone)
                        {
                            if (link.bMove)
                            {
                                for (int i = 0; i < points.Count; i++)
                                {
                                    points[i] = new System.Windows.Point(points[i].X + dl_xOffset, points[i].Y + dl_yOffset);
                                }
                                link.bMove = false;
                            }
                        }
                        else
                        {
                            if (node == link.Dst)
                            {
                                if (link.Dst.InConnectionMode != ConnectionMode.Default)
                                {
                                    System.Windows.Point lastPoint = points[points.Count - 1];
                                    points[points.Count - 1] = new System.Windows.Point(lastPoint.X + dl_xOffset, lastPoint.Y + dl_yOffset);
                                }

                                // Database-style links also shift the bend point next to this end
                                // horizontally: index 2 at the destination, index 1 at the origin.
                                if (link.LineStyle == LineStyle.Database)
                                {
                                    points[2] = new System.Windows.Point(points[2].X + dl_xOffset, points[2].Y);
                                }
                            }
                            // Both branches run for a link whose origin and destination are the
                            // same node.
                            if (node == link.Org)
                            {
                                if (link.Org.OutConnectionMode != ConnectionMode.Default)
                                {
                                    System.Windows.Point firstPoint = points[0];
                                    points[0] = new System.Windows.Point(firstPoint.X + dl_xOffset, firstPoint.Y + dl_yOffset);
                                }

                                if (link.LineStyle == LineStyle.Database)
                                {
                                    points[1] = new System.Windows.Point(points[1].X + dl_xOffset, points[1].Y);
                                }
                            }
                        }
                        link.SetBoundsIn(diagram);
                    }
                }
                foreach (Node node in nodes)
                {
                    foreach (Link link in node.Links)
                    {
                        // Routes are recomputed after all points have moved, and selected links
                        // that have a jump helper then redo their jumps.
                        link.UpdatePoints(diagram);
                        if (link.IsSelected && link.jump != null)
                        {
                            link.jump.DoJump(m_parent);
                        }
                    }
                }
                // Rebuilds the group bounds for the next step's edge clamp. The union covers the
                // moved nodes, plus links that are not moved whole but whose end nodes both have
                // bMoveDone set.
                this.rubberbandRect = Rect.Empty;
                foreach (Node node in nodes)
                {
                    if (rubberbandRect.IsEmpty)
                    {
                        this.rubberbandRect = node.GetBounds();
                    }
                    else
                    {
                        this.rubberbandRect = Rect.Union(rubberbandRect, node.GetBounds());
                    }
                    foreach (Link link in node.Links)
                    {
                        if (!link.bMoveDone)
                        {
                            if (link.Org.bMoveDone)
                            {
                                if (link.Dst.bMoveDone)
                                {
                                    this.rubberbandRect = Rect.Union(rubberbandRect, link.GetBounds());
                                }
                            }
                        }
                    }
                }
            }
            // dragStart already holds the new point, so the block test is made one step further
            // along. A new point (120,40) with a step of (10,0) is tested at (130,40); with a zero
            // step the point itself is tested.
            System.Windows.Point diff = new System.Windows.Point(dragStart.X + v1, dragStart.Y + v2);
            moveBlocked = this.m_parent.IsMoveBlocked(diff);
        }
        #endregion

        #region  When mouse up, we should have stop the mouse movement: EndUp
        private void EndMoving()
        {
            // Moving ends first, so that the next drag runs a fresh BeginMoving.
            this.m_parent.IsMovingNode = false;
            if (this.m_parent.TaskManager.IsRecording)
            {
                IEnumerable<Node> nodes = from item in this.m_parent.SelectedItems
                                          where item is Node
                                          select item as Node;
                Diagram diagram = this.m_parent.Diagram;
                // All node and link move tasks go into a single MoveSelectedNodes record, so one
                // undo reverts the whole drag.
                this.m_parent.TaskManager.BeginRecord(Action.MoveSelectedNodes);

                // Links are flagged again so that each link's move task is submitted once, even
                // when both of its ends are selected.
                foreach (Node node in nodes)
                {
                    foreach (Link link in node.Links)
                    {
                        link.bMove = true;
                    }
                }
                foreach (Node node in nodes)
                {
                    this.m_parent.TaskManager.SubmitTask(node.MoveTask);
                    node.MoveTask = null;
                    foreach (Link link in node.Links)
                    {
                        link.SetBoundsIn(diagram);
                        // bMoveDone is cleared so that a later drag classifies the links afresh.
                        link.bMoveDone = false;
                        if (link.bMove)
                        {
                            link.bMove = false;
                            if (link.MoveTask != null)
                            {
                                this.m_parent.TaskManager.SubmitTask(link.MoveTask);
                                link.MoveTask = null;
                            }
                        }
                    }
                }

                this.m_parent.TaskManager.EndRecord();
            }
            else
            {
                // Without recording bMoveDone is cleared all the same, so the next drag of only
                // one end re-routes the link.
                foreach (Node node in this.m_parent.SelectedItems.OfType<Node>())
                {
                    foreach (Link link in node.Links)
                    {
                        link.bMoveDone = false;
                    }
                }
            }
        }
        #endregion

        #region Z-Order Functions
        internal void BringToFront()
        {
            // Each z-order method submits a SelectedAction to the TaskManager before changing the
            // child order.
            this.m_parent.TaskManager.SubmitTask(new SelectedAction(this.m_parent));
            // BringToFront keeps the relative order of both groups: unselected children take the
            // indexes from 0 upward and selected children take the last indexes. Example:
            // [A,B,C,D] with B and D selected becomes [A,C,B,D].
            List<DrawingVisual> selecteditems = (from item in this.m_parent.SelectedItems orderby this.GetIndex(item) select (DrawingVisual)item).ToList<DrawingVisual>();
            List<DrawingVisual> list = (from v in this.Visual.Children.Cast<Visual>() orderby this.GetIndex(v as DrawingVisual) select v as DrawingVisual).ToList<DrawingVisual>();
            int num = 0;
            int num2 = 0;
            foreach (DrawingVisual current in list)
            {
                if (selecteditems.Contains(current))
                {
                    this.SetIndex(current, list.Count - selecteditems.Count + num2++);
                }
                else
                {
                    this.SetIndex(current, num++);
                }
            }
        }

        internal void SendToBack()
        {
            this.m_parent.TaskManager.SubmitTask(new SelectedAction(this.m_parent));
            // SendToBack mirrors BringToFront: selected children take the first indexes and the
            // rest follow in their old order. Example: [A,B,C,D] with C selected becomes
            // [C,A,B,D].
            List<DrawingVisual> selecteditems = (from item in this.m_parent.SelectedItems orderby this.GetIndex(item) select (DrawingVisual)item).ToList<DrawingVisual>();
            List<DrawingVisual> alldrawingvisuals = (from v in this.Visual.Children.Cast<Visual>() orderby this.GetIndex(v as DrawingVisual) select v as DrawingVisual).ToList<DrawingVisual>();
            int num = 0;
            int num2 = 0;
            foreach (DrawingVisual current in alldrawingvisuals)
            {
                if (selecteditems.Contains(current))
                {
                    this.SetIndex(current, num2++);
                }
                else
                {
                    this.SetIndex(current, selecteditems.Count + num++);
                }
            }
        }

        internal void SendBackward()
        {
            this.m_parent.TaskManager.SubmitTask(new SelectedAction(this.m_parent));
            // Selected items, lowest first, each move one place back. Math.Max with i stops an
            // item from passing selected items already packed at the bottom. Example: [A,B,C,D]
            // with B and C selected becomes [B,C,A,D], while A and B selected stay where they are.
            List<DrawingVisual> selecteditems = (from item in this.m_parent.SelectedItems orderby this.GetIndex(item) select (DrawingVisual)item).ToList<DrawingVisual>();
            for (int i = 0; i < selecteditems.Count; i++)
            {
                int index = this.GetIndex(selecteditems[i]);
                int num = Math.Max(i, index - 1);
                if (index == num)
                {
                    continue;
                }
                this.SetIndex(selecteditems[i], num);
                IEnumerable<DrawingVisual> intersected = from v in this.Visual.Children.OfType<DrawingVisual>() where this.GetIndex(v) == num select v;
                foreach (DrawingVisual visual in intersected)
                {
                    if (visual != selecteditems[i])
                    {
                        this.SetIndex(visual, index);
                        break;
                    }
                }
            }
        }

        internal void BringForward()
        {
            this.m_parent.TaskManager.SubmitTask(new SelectedAction(this.m_parent));
            // Mirror of SendBackward: selected items, highest first, each move one place forward
            // but not past childrenCount-1-i, so selected items already packed at the top stay.
            // Example: [A,B,C,D] with B selected becomes [A,C,B,D].
            List<DrawingVisual> selecteditems = (from item in this.m_parent.SelectedItems orderby this.GetIndex(item) descending select (DrawingVisual)item).ToList<DrawingVisual>();
            int childrenCount = this.Visual.Children.Count;
            for (int i = 0; i < selecteditems.Count; i++)
            {
                int index = this.GetIndex(selecteditems[i]);
                int num = Math.Min(childrenCount - 1 - i, index + 1);
                if (index == num)
                {
                    continue;
                }
                this.SetIndex(selecteditems[i], num);
                IEnumerable<DrawingVisual> intersected = from v in this.Visual.Children.OfType<DrawingVisual>() where this.GetIndex(v) == num select v;
                foreach (DrawingVisual visual in intersected)
                {
                    if (visual != selecteditems[i])
                    {
                        this.SetIndex(visual, index);
                        break;
                    }
                }
            }
        }

        internal int GetIndex(DrawingVisual visual)
        {
            // Returns -1 when the visual is not a child.
            return this.Visual.Children.IndexOf(visual);
        }

        internal void SetIndex(DrawingVisual visual, int index)
        {
            // A target index out of range throws; moving to the current index is skipped.
            if (index < 0 || index >= this.Visual.Children.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (GetIndex(visual) != index)
            {
                this.MoveVisual(visual, index);
            }
        }

        private void MoveVisual(DrawingVisual visual, int index)
        {
            // The insert index counts positions after the removal, so the children between the old
            // and new places shift by one.
            this.Visual.Children.Remove(visual);
            this.Visual.Children.Insert(index, visual);
        }

        #endregion

        #region Add / Remove Nodes and Links in the diagram
        internal void AddNode(Node node)
        {
            try
            {
                // The connector style is inherited from the owner only when the node has none,
                // whereas the owner's pin style replaces the node's. Exceptions from these setters
                // are swallowed and the node is still added.
                if (node.ConnectorStyle == null)
                {
                    if (this.m_parent.ConnectorStyle != null)
                    {
                        node.ConnectorStyle = this.m_parent.ConnectorStyle;
                    }
                }
                if (this.m_parent.PinStyle != null)
                {
                    node.PinStyle = this.m_parent.PinStyle;
                }
            }
            catch
            {
            }

            // The node is appended last, so a new node is on top of the z-order.
            int index = Visual.Children.Add(node);
            node.SetBoundsIn(this);
            // An undo step is recorded only while the TaskManager is recording; SetNode then
            // registers the node with the owner.
            if (this.m_parent.TaskManager.IsRecording)
            {
                this.m_parent.TaskManager.SubmitTask(new AddNodeAction(this.m_parent, node));
            }

            this.m_parent.SetNode(node);
        }

        internal Node AddNode(double x, double y, double width, double height, string Text)
        {
            Node newNode = new Node();
            newNode.SetDefaultStyle(this.m_parent.NodeModel);

            // SkipUndo stays set while defaults, location, size, text, styles and the child
            // addition are applied, so none of them is recorded as its own step. The single
            // AddNodeAction below stands for the whole creation.
            this.m_parent.TaskManager.SkipUndo = true;

            newNode.Location = new System.Windows.Point(x, y);

            newNode.Size = new System.Windows.Size(width, height);

            try
            {
                // A null text keeps whatever text the default style gave.
                if (Text != null)
                {
                    newNode.Text = Text;
                }
                if (newNode.ConnectorStyle == null)
                {
                    if (this.m_parent.ConnectorStyle != null)
                    {
                        newNode.ConnectorStyle = this.m_parent.ConnectorStyle;
                    }
                }
                if (this.m_parent.PinStyle != null)
                {
                    newNode.PinStyle = this.m_parent.PinStyle;
                }
            }
            catch
            {
            }

            int index = Visual.Children.Add(newNode);

            this.m_parent.TaskManager.SkipUndo = false;

            newNode.SetBoundsIn(this);
            if (this.m_parent.TaskManager.IsRecording)
            {
                this.m_parent.TaskManager.SubmitTask(new AddNodeAction(this.m_parent, newNode));
            }

            this.m_parent.SetNode(newNode);

            return newNode;
        }

        internal void RemoveNode(Node node)
        {
            if (node == null)
            {
                return;
            }
            // When CheckCurrentAction returns true, no record is opened or closed here and the
            // tasks go into the caller's record. Otherwise a NodeRemove record is opened here and
            // closed at the end, so the node and its links undo together.
            bool externalRecord = false;
            if (this.m_parent.TaskManager.IsRecording)
            {
                externalRecord = this.m_parent.TaskManager.CheckCurrentAction();
                if (!externalRecord)
                {
                    this.m_parent.TaskManager.BeginRecord(Action.NodeRemove);
                }
            }
            // An open text edit on the node is closed first.
            if (node.IsEditing)
            {
                this.nodeAdorner.ShowTextBox(node, false);
            }
            if (node.IsSelected)
            {
                node.IsSelected = false;
            }
            // The loop runs from the last index so that it stays valid if RemoveLink shrinks
            // node.Links.
            for (int i = node.Links.Count - 1; i >= 0; i--)
            {
                this.RemoveLink(node.Links[i]);
            }
            if (this.m_parent.TaskManager.IsRecording)
            {
                // The removal action is submitted while the node is still a child.
                this.m_parent.TaskManager.SubmitTask(new RemoveNodeAction(this.m_parent, node));
            }
            Visual.Children.Remove(node);    // removes the node itself
            this.InvalidateMeasure();        // recalc visual tree
            if (this.m_parent.TaskManager.IsRecording && !externalRecord)
            {
                this.m_parent.TaskManager.EndRecord();
            }

            this.m_parent.UnsetNode(node);
        }

        internal void AddLink(Link link)
        {
            // Adding the child and computing its first points happen with undo suppressed; only
            // the AddLinkAction below is recorded.
            this.m_parent.TaskManager.SkipUndo = true;
            int index = Visual.Children.Add(link);
            link.InitPointsOnLoadWithoutUndoRedo();
            this.m_parent.TaskManager.SkipUndo = false;
            link.SetBoundsIn(this);
            if (this.m_parent.TaskManager.IsRecording)
            {
                this.m_parent.TaskManager.SubmitTask(new AddLinkAction(this.m_parent, link));
            }

            this.m_parent.SetLink(link);
        }

        internal Link AddLink(Node org, Node dst, string text)
        {
            // A missing end returns null and adds nothing.
            if (org == null || dst == null)
            {
                return null;
            }
            this.m_parent.TaskManager.SkipUndo = true;
            Link link = new Link();
            link.SetDefaultStyle(this.m_parent.LinkModel);
            if (text != null)
            {
                link.Text = text;
            }
            // The link joins the children before its ends are set; InitPointsOnLoadWithoutUndoRedo
            // then computes its initial points from them.
            int index = Visual.Children.Add(link);
            link.Org = org;
            link.Dst = dst;
            link.InitPointsOnLoadWithoutUndoRedo();
            this.m_parent.TaskManager.SkipUndo = false;
            link.SetBoundsIn(this);
            if (this.m_parent.TaskManager.IsRecording)
            {
                this.m_parent.TaskManager.SubmitTask(new AddLinkAction(this.m_parent, link));
            }

            this.m_parent.SetLink(link);
            return link;
        }

        internal void RemoveLink(Link link)
        {
            // A link without both ends is ignored, so removing a link a second time does nothing.
            if (link == null || link.Org == null || link.Dst == null)
            {
                return;
            }
            if (link.IsSelected)
            {
                link.IsSelected = false;
            }
            // Uses the same joining rule as RemoveNode: a LinkRemove record is opened here only
            // when CheckCurrentAction returns false.
            bool externalRecord = false;
            if (this.m_parent.TaskManager.IsRecording)
            {
                externalRecord = this.m_parent.TaskManager.CheckCurrentAction();
                if (!externalRecord)
                {
                    this.m_parent.TaskManager.BeginRecord(Action.LinkRemove);
                }
            }
            // The ends are detached before RemoveLinkAction is created and before the link leaves
            // the children.
            link.Org = null;
            link.Dst = null;
            if (this.m_parent.TaskManager.IsRecording)
            {
                this.m_parent.TaskManager.SubmitTask(new RemoveLinkAction(this.m_parent, link));
            }
            Visual.Children.Remove(link);    // removes the link itself
            this.InvalidateMeasure();         // recalc visual tree
            if (this.m_parent.TaskManager.IsRecording && !externalRecord)
            {
                this.m_parent.TaskManager.EndRecord();
            }

            this.m_parent.UnsetLink(link);
        }

        internal void RemoveAllNodes()
        {
            if (Visual.Children.Count == 0)
            {
                return;
            }
            // The nodes are copied to an array because RemoveNode changes the children; each
            // node's links are removed along with it.
            Node[] temp = Visual.Children.OfType<Node>().ToArray<Node>();
            for (int i = temp.Length - 1; i >= 0; i--)
            {
                this.RemoveNode(temp[i]);
            }
        }

        internal void DeleteSelectedObjects()
        {
            if (this.m_parent.SelectedItems.Count == 0)
            {
                return;
            }
            // One Delete record covers all removals unless CheckCurrentAction reports a caller's
            // record. Selected links are removed first and then selected nodes, which take their
            // remaining links with them; both lists are copied to arrays before any removal.
            bool externalRecord = false;
            if (this.m_parent.TaskManager.IsRecording)
            {
                externalRecord = this.m_parent.TaskManager.CheckCurrentAction();
                if (!externalRecord)
                {
                    this.m_parent.TaskManager.BeginRecord(Action.Delete);
                }
            }
            Link[] selectedlinks = this.m_parent.SelectedItems.OfType<Link>().ToArray<Link>();
            foreach (Link link in selectedlinks)
            {
                this.RemoveLink(link);
            }
            Node[] selectednodes = this.m_parent.SelectedItems.OfType<Node>().ToArray<Node>();
            foreach (Node node in selectednodes)
            {
                this.RemoveNode(node);
            }
            if (this.m_parent.TaskManager.IsRecording)
            {
                if (!externalRecord)
                {
                    this.m_parent.TaskManager.EndRecord();
                }
            }
        }
        #endregion

        #region Selection / Mouse Processing

        #region SelectAll
        internal void SelectAll()
        {
            // Selects every selectable child; unselectable children keep their state.
            IEnumerable<Item> items = Visual.Children.OfType<Item>().Where(item => item.IsSelectable);
            foreach (Item item in items)
            {
                item.IsSelected = true;
            }
        }
        #endregion

        #region UnselectAll
        internal void UnselectAll()
        {
            // Walks from the end so the loop stays valid if clearing IsSelected removes the item
            // from SelectedItems.
            for (int i = this.m_parent.SelectedItems.Count - 1; i >= 0; i--)
            {
                this.m_parent.SelectedItems[i].IsSelected = false;
            }
        }
        #endregion

        #region SelectByRectangle
        internal void SelectByRectangle(Rect rect)
        {
            // Replaces the selection with the selectable items whose content bounds lie wholly
            // inside rect; SelectByRectangleTouch below also takes items that merely overlap it.
            // Example: an item at (10,10,20,20) is taken by the rectangle (0,0,25,25) only in the
            // touch variant.
            this.UnselectAll();
            foreach (DrawingVisual v in Visual.Children)
            {
                if (v is Item)
                {
                    Item item = v as Item;
                    Rect r = item.ContentBounds;
                    if (rect.Contains(r))
                    {
                        if (item.IsSelectable)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
            }
        }

        internal void SelectByRectangleTouch(Rect rect)
        {
            this.UnselectAll();
            foreach (DrawingVisual v in Visual.Children)
            {
                if (v is Item)
                {
                    Item item = v as Item;
                    Rect r = item.ContentBounds;
                    if (rect.IntersectsWith(r))
                    {
                        if (item.IsSelectable)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region ZoomToRectangle
        internal void ZoomToRectangle(Rect rect)
        {
            // A flat rectangle would divide by zero, so it is ignored.
            if (rect.Width == 0 || rect.Height == 0)
            {
                return;
            }
            ScrollViewer sv = this.m_parent.ScrollViewer;
            double w1 = (sv != null) ? sv.ViewportWidth : this.ActualWidth;
            double h1 = (sv != null) ? sv.ViewportHeight : this.ActualHeight;
            // The smaller ratio fits both dimensions: an 800×600 viewport and a 400×200 rectangle
            // give 2 and 3, so zoom becomes 2.
            double zoomX = w1 / rect.Width;
            double zoomY = h1 / rect.Height;
            this.m_parent.Zoom = zoomX > zoomY ? zoomY : zoomX;
            // Layout is updated so the ScrollViewer's extent reflects the new zoom before the view
            // scrolls to the rectangle's zoomed top-left.
            this.UpdateLayout();
            if (sv != null)
            {
                sv.ScrollToHorizontalOffset(rect.Left * this.m_parent.Zoom);
                sv.ScrollToVerticalOffset(rect.Top * this.m_parent.Zoom);
            }
        }
        #endregion

        #region SnapPointToGrid
        internal System.Windows.Point SnapPointToGrid(System.Windows.Point p)
        {
            Size gridsize = this.m_parent.GridSize;
            // The step is scaled by zoom and then truncated to an integer, as the coordinates are,
            // so snapped points are whole numbers; an axis with a zero step is only truncated.
            gridsize.Width = gridsize.Width * this.m_parent.Zoom;
            gridsize.Height = gridsize.Height * this.m_parent.Zoom;
            int x = (int)p.X;
            int y = (int)p.Y;
            int dx, dy;
            if (this.m_parent.GridSize.Width > 0 && (int)gridsize.Width > 0)
            {
                // The remainder is taken in 0 to the step less 1, so a point on a grid line stays
                // and a negative coordinate goes to its nearest line: -5 on a 16 grid gives 0.
                dx = ((x % (int)gridsize.Width) + (int)gridsize.Width) % (int)gridsize.Width;
                // Rounds to the nearest line, with the halfway point going up. On a 16 grid, x 23
                // leaves 7 and drops to 16, while x 24 leaves 8 and rises to 32.
                if (dx < gridsize.Width / 2)
                {
                    x = x - dx;
                }
                else
                {
                    x = x + (int)gridsize.Width - dx;
                }
            }
            if (this.m_parent.GridSize.Height > 0 && (int)gridsize.Height > 0)
            {
                dy = ((y % (int)gridsize.Height) + (int)gridsize.Height) % (int)gridsize.Height;
                if (dy < gridsize.Height / 2)
                {
                    y = y - dy;
                }
                else
                {
                    y = y + (int)gridsize.Height - dy;
                }
            }
            return new System.Windows.Point(x, y);
        }
        #endregion

        #region RefreshGridBrush
        internal void RefreshGridBrush(double zoom)
        {
            // The tile size is the grid step in screen units, so the brush has to be rebuilt
            // whenever zoom or the grid settings change.
            Size gridsize = this.m_parent.GridSize;
            gridsize.Width *= zoom;
            gridsize.Height = gridsize.Height * zoom;
            Brush gridcolor = new SolidColorBrush(this.m_parent.GridColor);
            switch (this.m_parent.GridStyle)
            {
                // Pixels draws one 1×1 dot per tile. With Stretch.None the dot sits at the tile
                // centre under the default centre alignment, and shifting the viewport by half a
                // step puts those centres on multiples of the step.
                case GridStyle.Pixels:
                    GeometryDrawing gdp = new GeometryDrawing();
                    RectangleGeometry rgp = new RectangleGeometry(new Rect(0, 0, 1, 1));
                    gdp.Brush = gridcolor;
                    gdp.Geometry = rgp;
                    DrawingBrush dbp = new DrawingBrush();
                    dbp.Viewport = new Rect(gridsize.Width / 2, gridsize.Height / 2, gridsize.Width, gridsize.Height);
                    dbp.TileMode = TileMode.Tile;
                    dbp.ViewportUnits = BrushMappingMode.Absolute;
                    dbp.Stretch = Stretch.None;
                    dbp.Drawing = gdp;
                    this.gridBrush = dbp;
                    break;
                // Lines: each tile holds a 1-unit bar along its top edge and one along its left
                // edge, so tiling draws a line every step on both axes, at half opacity.
                case GridStyle.Lines:
                    DrawingGroup dg = new DrawingGroup();
                    GeometryDrawing gdh = new GeometryDrawing();
                    gdh.Brush = gridcolor;
                    gdh.Geometry = new RectangleGeometry(new Rect(0, 0, gridsize.Width, 1));
                    dg.Children.Add(gdh);
                    GeometryDrawing gdv = new GeometryDrawing();
                    gdv.Geometry = new RectangleGeometry(new Rect(0, 0, 1, gridsize.Height));
                    gdv.Brush = gridcolor;
                    dg.Children.Add(gdv);
                    DrawingBrush db = new DrawingBrush();
                    db.Viewport = new Rect(0, 0, gridsize.Width, gridsize.Height);
                    db.TileMode = TileMode.Tile;
                    db.ViewportUnits = BrushMappingMode.Absolute;
                    db.Opacity = 0.5;
                    db.Drawing = dg;
                    this.gridBrush = db;
                    break;
                // DottedLines uses the same two bars, each painted with a brush that repeats a 1×1
                // dot every 4 units, so each line shows one unit drawn and three left blank.
                case GridStyle.DottedLines:
                    GeometryDrawing gphd = new GeometryDrawing();
                    RectangleGeometry rghd = new RectangleGeometry(new Rect(0, 0, 1, 1));
                    gphd.Brush = gridcolor;
                    gphd.Geometry = rghd;
                    DrawingBrush dbhd = new DrawingBrush();
                    dbhd.Viewport = new Rect(0, 0, 4, 1);
                    dbhd.TileMode = TileMode.Tile;
                    dbhd.ViewportUnits = BrushMappingMode.Absolute;
                    dbhd.Stretch = Stretch.None;
                    dbhd.Drawing = gphd;
                    GeometryDrawing gpvd = new GeometryDrawing();
                    RectangleGeometry rgvd = new RectangleGeometry(new Rect(0, 0, 1, 1));
                    gpvd.Brush = gridcolor;
                    gpvd.Geometry = rgvd;
                    DrawingBrush dbvd = new DrawingBrush();
                    dbvd.Viewport = new Rect(0, 0, 1, 4);
                    dbvd.TileMode = TileMode.Tile;
                    dbvd.ViewportUnits = BrushMappingMode.Absolute;
                    dbvd.Stretch = Stretch.None;
                    dbvd.Drawing = gpvd;
                    DrawingGroup dgd = new DrawingGroup();
                    GeometryDrawing gdhd = new GeometryDrawing();
                    gdhd.Brush = dbhd;
                    gdhd.Geometry = new RectangleGeometry(new Rect(0, 0, gridsize.Width, 1));
                    GeometryDrawing gdvd = new GeometryDrawing();
                    gdvd.Geometry = new RectangleGeometry(new Rect(0, 0, 1, gridsize.Height));
                    gdvd.Brush = dbvd;
                    dgd.Children.Add(gdhd);
                    dgd.Children.Add(gdvd);
                    DrawingBrush dbd = new DrawingBrush();
                    dbd.Viewport = new Rect(0, 0, gridsize.Width, gridsize.Height);
                    dbd.TileMode = TileMode.Tile;
                    dbd.ViewportUnits = BrushMappingMode.Absolute;
                    dbd.Opacity = 0.5;
                    dbd.Drawing = dgd;
                    this.gridBrush = dbd;
                    break;
            }
            // Repaints so OnRender draws the new brush; an unlisted style keeps the previous
            // brush.
            this.InvalidateVisual();
        }
        #endregion

        #region DrawGrid
        internal void DrawGrid(DrawingContext dc, Rect rect)
        {
            // The brush tiles from the origin across the given rectangle.
            dc.DrawRectangle(gridBrush, null, rect);
        }
        #endregion
        #endregion

        #region ITEM TESTING AND LOOKUP

        #region HitTestSelect
        internal Item HitTestSelect(System.Windows.Point pnt, ItemSet mode)
        {
            // hitMode is the filter that MyHitTestResult applies during the walk below.
            hitMode = mode;
            mouseHit = null;
            // While a connection adorner is shown, resizing or moving removes it. Otherwise, if
            // the pointer is still within its connector, that node is returned at once, with no
            // hit test and no tooltip update.
            if (hitX != null)
            {
                if (m_parent.IsResizingNode || m_parent.IsMovingNode)
                {
                    RemoveHitX();
                }
                else
                {
                    // We're hovering over a X, we need to check if the mouse pointer is still on it
                    Connector connector = hitX.Connector;
                    if (connector == null)
                    {
                        RemoveHitX();
                    }
                    else
                    {
                        if (!connector.GetBounds().Contains(pnt))
                        {
                            RemoveHitX();
                        }
                        else
                        {
                            return hitX.Node;
                        }
                    }
                }
            }
            // WPF reports hits from the topmost visual downward and the callback stops at the
            // first acceptable item, so the topmost match wins.
            VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(MyHitTestResult), new PointHitTestParameters(pnt));

            // Display tooltip
            if (mouseHit != null)
            {
                // A non-empty tooltip is shown for the hit item; when nothing is hit, the tooltip
                // is hidden.
                if (mouseHit.Tooltip != string.Empty)
                {
                    TooltipHelper.Show(m_parent.tooltip, mouseHit.Tooltip);
                }
                // A hovered node gets a connection adorner unless a node is being created or
                // resized. During link creation it needs to accept incoming links; otherwise links
                // must be drawable and the node must be able to start one while not being edited.
                // None is added while one is already shown.
                if (mouseHit is Node)
                {
                    if (!m_parent.IsCreatingNode)
                    {
                        if (!m_parent.IsResizingNode)
                        {
                            Node node = mouseHit as Node;
                            if (this.m_parent.IsCreatingLink)
                            {
                                if (node.IsInLinkable && hitX == null)
                                {
                                    AddHitX(node);
                                }
                            }
                            else if (node.IsOutLinkable && !node.IsEditing)
                            {
                                if (this.m_parent.CanDrawLink && hitX == null)
                                {
                                    AddHitX(node);
                                }
                            }
                        }
                    }
                }
            }
            else
            { // clear the tooltip
                TooltipHelper.Show(null, null);
            }

            return mouseHit;
        }
        #endregion

        #region MyHitTestResult
        /// <summary>
        /// Processes the HitTest requests by the HitTestSelect(Point) and maps
        /// the ItemSet onto the VisualElements
        /// </summary>
        /// <param name="result">HitTestResult</param>
        /// <returns>HitTestResultBehavior</returns>
        internal System.Windows.Media.HitTestResultBehavior MyHitTestResult(System.Windows.Media.HitTestResult result)
        {
            bool hit = false;
            // Only Node and Link visuals are candidates; other visuals let the walk continue.
            // ItemSet.Items and any unlisted mode accept every candidate.
            if (result.VisualHit is Node || result.VisualHit is Link)
            {
                Item tempitem = result.VisualHit as Item;
                switch (hitMode)
                {
                    case ItemSet.SelectableItems:
                        if (tempitem.IsSelectable)
                        {
                            hit = true;
                        }
                        break;
                    case ItemSet.SelectableNodes:
                        if (tempitem.IsSelectable && tempitem is Node)
                        {
                            hit = true;
                        }
                        break;
                    case ItemSet.SelectableLinks:
                        if (tempitem.IsSelectable && tempitem is Link)
                        {
                            hit = true;
                        }
                        break;
                    case ItemSet.Nodes:
                        if (tempitem is Node)
                        {
                            hit = true;
                        }
                        break;
                    case ItemSet.Links:
                        if (tempitem is Link)
                        {
                            hit = true;
                        }
                        break;
                    case ItemSet.Items:
                    default:
                        hit = true;
                        break;
                }
                if (hit == true)
                {
                    mouseHit = tempitem;
                    return System.Windows.Media.HitTestResultBehavior.Stop;
                }
            }
            return System.Windows.Media.HitTestResultBehavior.Continue;
        }
        #endregion

        #region EditNode
        internal void EditNode(Node node)
        {
            // The owner can veto the edit. Only one edit is open at a time, and without an adorner
            // layer nothing changes.
            if (m_parent.IsEditCancelled(node))
            {
                return;
            }
            if (nodeAdorner == null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    _Node = node;
                    _Node.BeginEdit();
                    nodeAdorner = new AddFlow.AdornerText(this, node);
                    adornerLayer.Add(nodeAdorner);
                }
            }
        }
        #endregion

        #region EndEditNode
        internal void EndEditNode()
        {
            // Reverses EditNode: the adorner is removed, the node ends its edit and both fields
            // are cleared. Without an adorner layer the edit stays open.
            if (nodeAdorner != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    adornerLayer.Remove(nodeAdorner);
                    _Node.EndEdit();
                    nodeAdorner = null;
                    _Node = null;
                }
            }
        }
        #endregion

        #region AddHitX
        internal void AddHitX(Node node)
        {
            // Callers check that hitX is null first; the new adorner replaces the field.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                hitX = new AddFlow.HitX(this, node);
                adornerLayer.Add(hitX);
            }
        }
        #endregion

        #region RemoveHitX
        internal void RemoveHitX()
        {
            // Also clears the node's Connector, and expects hitX to be set.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(hitX);
                hitX.Node.Connector = null;
                hitX = null;
            }
        }
        #endregion

        #region OnTimerScroll
        internal bool OnTimerScroll(System.EventHandler tick)
        { // tick = TimerScrollOnTick handler
            // Stored before the ScrollViewer check so that OffTimerScroll can unsubscribe it
            // later.
            TimerScrollTick = tick;
            ScrollViewer scrollViewer = this.m_parent.ScrollViewer;
            // Without a ScrollViewer there is nothing to scroll, and false tells the caller to
            // move directly.
            if (scrollViewer == null)
                return false;

            System.Windows.Point mousePosition = Mouse.GetPosition(scrollViewer);
            // The visible area is the ScrollViewer's render size, with each dimension reduced by a
            // scroll-bar thickness when that bar is shown and by 1 when it is hidden.
            Rect visibleRect = new Rect(scrollViewer.RenderSize);
            double scrollBarHeight = scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible ?
                                          SystemParameters.HorizontalScrollBarHeight : 1;
            double scrollBarWidth = scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible ?
                                          SystemParameters.VerticalScrollBarWidth : 1;
            visibleRect.Width -= scrollBarHeight;
            visibleRect.Height -= scrollBarWidth;
            // With the pointer outside, scrolling right or down is chosen whenever the pointer is
            // past that edge, and left or up only when the offset is above 0. The method returns
            // true here even when CanDragScroll is off or no direction applies.
            if (visibleRect.Contains(mousePosition) == false)
            {
                if (this.m_parent.CanDragScroll)
                {
                    double hScrollOffset = scrollViewer.HorizontalOffset;
                    double vScrollOffset = scrollViewer.VerticalOffset;
                    this.scrollHorisontalDirection = ScrollDirection.None;
                    this.scrollVerticalDirection = ScrollDirection.None;
                    if (mousePosition.X > visibleRect.Right)
                    {
                        this.scrollHorisontalDirection = ScrollDirection.Right;
                    }
                    else if (mousePosition.X < visibleRect.Left && hScrollOffset > 0)
                    {
                        this.scrollHorisontalDirection = ScrollDirection.Left;
                    }
                    if (mousePosition.Y > visibleRect.Bottom)
                    {
                        this.scrollVerticalDirection = ScrollDirection.Down;
                    }
                    else if (mousePosition.Y < visibleRect.Top && vScrollOffset > 0)
                    {
                        this.scrollVerticalDirection = ScrollDirection.Up;
                    }
                    if (this.scrollHorisontalDirection != ScrollDirection.None || scrollVerticalDirection != ScrollDirection.None)
                    {
                        // The timer starts once per excursion: the handler is subscribed, the
                        // counter reset and the first interval set to 300 ms. Later calls while it
                        // runs only update the directions.
                        if (!TimerScroll.IsEnabled)
                        {
                            TimerScroll.Tick += this.TimerScrollTick;
                            this.timerCounter = 1;
                            TimerScroll.Interval = TimeSpan.FromMilliseconds(timerDelay[this.timerCounter - 1]);
                            TimerScroll.Start();
                        } // if timer
                    } // if direction
                }
                return true;
            }
            // Once the pointer is back inside, scrolling stops and the caller moves the selection
            // directly.
            this.OffTimerScroll();
            return false;
        }
        #endregion

        #region OffTimerScroll
        /// <summary>
        /// Stops the timer that scrolls the view while dragging outside the visible area
        /// of the surrounding ScrollViewer.
        /// </summary>
        internal void OffTimerScroll()
        {
            // Removing the handler does nothing when it is not subscribed.
            if (TimerScroll.IsEnabled)
            {
                TimerScroll.Stop();
            }
            TimerScroll.Tick -= this.TimerScrollTick;
        }
        #endregion

        #region ScrollOnTick
        /// <summary>
        /// ScrollViewer event distributer at timer Tick.
        /// </summary>
        /// <param name="snapToGrid">bool - true to align the scroll step to the grid when grid snap is on</param>
        /// <returns>Point with changes in X and Y position</returns>
        internal System.Windows.Point ScrollOnTick(bool snapToGrid)
        {
            // A released button stops the timer, but this tick still scrolls.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.OffTimerScroll();
            }
            double dx = 0, dy = 0;
            Size timerDeltaStart;
            double gx, gy;

            // shorten the timer interval after the first tick
            if (this.timerCounter < this.timerDelay.Length)
            {
                this.TimerScroll.Interval = TimeSpan.FromMilliseconds(this.timerDelay[this.timerCounter++]);
            }

            timerDeltaStart = this.deltaSDist;
            if (snapToGrid == true)
            {
                if (this.scrollHorisontalDirection != ScrollDirection.None)
                {
                    if (this.m_parent.GridSnap == true)
                    {
                        // With GridSnap on, the step is divided and then multiplied by the grid
                        // size: a 16-unit step on a 16 grid gives 16. A zero result falls back to
                        // one grid step.
                        gx = timerDeltaStart.Width / this.m_parent.GridSize.Width * this.m_parent.GridSize.Width;
                        if (gx == 0)
                        {
                            gx = this.m_parent.GridSize.Width;
                        }
                    }
                    else
                    {
                        gx = timerDeltaStart.Width;
                    }

                    // The direction picks the sign: Right and Down scroll by a positive amount.
                    dx = this.scrollHorisontalDirection == ScrollDirection.Right ? gx : -gx;
                }
                if (this.scrollVerticalDirection != ScrollDirection.None)
                {
                    if (this.m_parent.GridSnap == true)
                    {
                        gy = timerDeltaStart.Height / this.m_parent.GridSize.Height * this.m_parent.GridSize.Height;
                        if (gy == 0)
                        {
                            gy = this.m_parent.GridSize.Height;
                        }
                    }
                    else
                    {
                        gy = timerDeltaStart.Height;
                    }

                    dy = this.scrollVerticalDirection == ScrollDirection.Down ? gy : -gy;
                }
            }
            else
            {
                if (this.scrollHorisontalDirection != ScrollDirection.None)
                {
                    dx = this.scrollHorisontalDirection == ScrollDirection.Right ? timerDeltaStart.Width : -timerDeltaStart.Width;
                }
                if (this.scrollVerticalDirection != ScrollDirection.None)
                {
                    dy = this.scrollVerticalDirection == ScrollDirection.Down ? timerDeltaStart.Height : -timerDeltaStart.Height;
                }
            }

            // The returned delta is the requested step. The ScrollViewer clamps offsets to its
            // range, so near an edge the view may scroll less than the selection is moved.
            ScrollViewer scrollViewer = this.m_parent.ScrollViewer;
            if (scrollViewer != null)
            {
                double hScrollOffset = scrollViewer.HorizontalOffset;
                double vScrollOffset = scrollViewer.VerticalOffset;
                scrollViewer.ScrollToHorizontalOffset(hScrollOffset + dx);
                scrollViewer.ScrollToVerticalOffset(vScrollOffset + dy);
            }
            return new System.Windows.Point(dx, dy);
        }
        #endregion

        #region RefreshDrawing
        // clear the current drawing and returns a new one
        // after that we will be able to redraw the complete drawing
        internal void RefreshDrawing(Rect rect)
        {
            // RenderOpen replaces the root's own drawing with a rectangle that has neither fill
            // nor stroke; child visuals are not touched.
            System.Windows.Media.DrawingContext dc = this.Visual.RenderOpen();
            dc.DrawRectangle(null, null, rect);
            dc.Close();
        }
        #endregion

        #region CheckIncomingLink
        /// <summary>
        /// Checks if a node can have an incoming link.
        /// </summary>
        /// <param name="link">Link to check for</param>
        /// <param name="node">Destination node</param>
        /// <returns>True if the destination node can have an incoming link</returns>
        internal bool CheckIncomingLink(Link link, Node node)
        {
            // Checks run in order (in-linkable, reflexive, duplicate), and the first failure
            // returns false, raising an error event only when CanFireError is set.
            if (!node.IsInLinkable)
            {
                if (this.m_parent.CanFireError)
                {
                    this.m_parent.RaiseError(ErrorEventType.IncomingLinkError);
                }
                return false;
            }

            if (!this.m_parent.CanReflexLink)
            {
                if (link.Org == node)
                {
                    if (this.m_parent.CanFireError)
                    {
                        this.m_parent.RaiseError(ErrorEventType.ReflexiveError);
                    }
                    return false;
                }
            }

            if (!this.m_parent.CanMultiLink)
            {
                // The duplicate check needs link.Org to be set.
                if (link.Org.AreLinkedTo(node))
                {
                    if (this.m_parent.CanFireError)
                    {
                        this.m_parent.RaiseError(ErrorEventType.MultilinkError);
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if a node can have an outgoing link.
        /// </summary>
        /// <param name="link">Link to check for</param>
        /// <param name="node">Source node</param>
        /// <returns>True if the source node can have an outgoing link</returns>
        internal bool CheckOutgoingLink(Link link, Node node)
        {
            // Mirrors CheckIncomingLink for the origin side, using link.Dst for the reflexive and
            // duplicate checks.
            if (!node.IsOutLinkable)
            {
                if (this.m_parent.CanFireError)
                {
                    this.m_parent.RaiseError(ErrorEventType.OutgoingLinkError);
                }
                return false;
            }

            if (!this.m_parent.CanReflexLink)
            {
                if (link.Dst == node)
                {
                    if (this.m_parent.CanFireError)
                    {
                        this.m_parent.RaiseError(ErrorEventType.ReflexiveError);
                    }
                    return false;
                }
            }

            if (!this.m_parent.CanMultiLink)
            {
                if (link.Dst.AreLinkedFrom(node))
                {
                    if (this.m_parent.CanFireError)
                    {
                        this.m_parent.RaiseError(ErrorEventType.MultilinkError);
                    }
                    return false;
                }
            }

            return true;
        }
        #endregion
        #endregion

        #region OTHER DIVERSE FUNCTIONS

        #region Transform Points
        internal static void TransformPoints(PointCollection points, System.Windows.Point center, double angle)
        {
            // Rotates the collection in place; angle is in degrees.
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = TransformPoint(points[i], center, angle);
            }
        }

        internal static System.Windows.Point TransformPoint(System.Windows.Point point, System.Windows.Point center, double angle)
        {
            // Make the point relative to the rotation point
            point = new System.Windows.Point(point.X - center.X, point.Y - center.Y);

            // Rotate it
            double rad = angle * (Math.PI / 180.0);
            // The point is rotated by converting it to polar form about center. A positive angle turns
            // clockwise on screen because y points down. Example: (1,0) by 90 degrees becomes
            // (0,1).
            double a = Math.Atan2(point.Y, point.X);
            // The centre itself has length 0 and maps to itself.
            double len = Math.Sqrt(point.X * point.X + point.Y * point.Y);
            point = new System.Windows.Point(len * Math.Cos(rad + a), len * Math.Sin(rad + a));

            // Unadjust it
            point = new System.Windows.Point(point.X + center.X, point.Y + center.Y);

            return point;
        }
        #endregion

        #region GetCenter
        internal static System.Windows.Point GetCenter(System.Windows.Point point1, System.Windows.Point point2)
        {
            // Midpoint: (0,0) and (10,4) give (5,2).
            return new System.Windows.Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);
        }

        internal static System.Windows.Point GetCenter(System.Windows.Rect rect)
        {
            // Centre of the rectangle: (10,20,40,60) gives (30,50).
            return new System.Windows.Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }
        #endregion

        #region ShiftKeyDown
        internal static bool IsShiftKeyDown
        {
            get
            {
                // True whenever Shift is held, whatever other modifiers are also down;
                // IsControlKeyDown below tests Control the same way.
                return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            }
        }
        #endregion

        #region ControlKeyDown
        internal static bool IsControlKeyDown
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }
        }
        #endregion
        #endregion
    }
}

using Adorners;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Layout, rendering, zoom, scrolling and mouse handling of the control.
    /// </summary>
    public partial class AddFlow
    {
        #region Layout and rendering
        protected override int VisualChildrenCount
        {
            get
            {
                return base.VisualChildrenCount + 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            int count = base.VisualChildrenCount;
            if (index < count)
                return base.GetVisualChild(index);
            return this.visual;
        }

        /// <summary>
        /// Draws each item marked by Refresh, unless an update is under way, and asks for the
        /// size of the items extent from the diagram origin.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            if (this.updateCount == 0)
            {
                // A link drawn again may cross other links: with jumps shown, every link is
                // drawn again so that the jumps follow.
                if (this.CanShowJumps && this.Items.Any(item => item is Link && item.MeasureNeeded))
                {
                    foreach (Link link in this.Items.OfType<Link>())
                        link.MeasureNeeded = true;
                }
                foreach (Item item in this.Items)
                {
                    if (item.MeasureNeeded)
                    {
                        item.MeasureNeeded = false;
                        item.Draw();
                    }
                }
                if (this.linksChanged)
                {
                    this.linksChanged = false;
                    this.RecomputeGraphRect();
                }
                if (this.IsVirtualizing)
                    this.UpdateVirtualizedVisuals();
            }
            Rect rect = this.GraphRect;
            return new Size(Math.Max(0.0, rect.Right), Math.Max(0.0, rect.Bottom));
        }

        protected override void OnRender(DrawingContext dc)
        {
            Rect rect = new Rect(this.RenderSize);
            dc.DrawRectangle(this.Background ?? Brushes.Transparent, null, rect);
            if (this.GridSnap && this.gridSize.Width > 0.0 && this.gridSize.Height > 0.0)
            {
                for (double x = 0.0; x <= rect.Width; x += this.gridSize.Width)
                {
                    for (double y = 0.0; y <= rect.Height; y += this.gridSize.Height)
                        dc.DrawRectangle(Brushes.Gray, null, new Rect(x, y, 1.0, 1.0));
                }
            }
        }

        /// <summary>
        /// While virtualizing, only the items that cross the viewport keep their visual in the
        /// control's visual, in z-order.
        /// </summary>
        private void UpdateVirtualizedVisuals()
        {
            Rect view = new Rect(this.HorizontalOffset / this.zoom, this.VerticalOffset / this.zoom, this.ViewportWidth / this.zoom, this.ViewportHeight / this.zoom);
            this.visual.Children.Clear();
            foreach (Item item in this.Items)
            {
                Rect bounds = GetItemExtent(item);
                if (!bounds.IsEmpty && bounds.IntersectsWith(view))
                    this.visual.Children.Add(item.Visual);
            }
        }

        /// <summary>Determines whether only the visible items are drawn.</summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool IsVirtualizing
        {
            get
            {
                return this.isVirtualizing;
            }
            set
            {
                if (this.isVirtualizing != value)
                {
                    this.isVirtualizing = value;
                    if (!value)
                    {
                        this.visual.Children.Clear();
                        foreach (Item item in this.Items)
                            this.visual.Children.Add(item.Visual);
                    }
                    this.InvalidateMeasure();
                }
            }
        }

        private void AddFlow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ScrollOwner == null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (parent != null && !(parent is ScrollViewer))
                    parent = VisualTreeHelper.GetParent(parent);
                this.ScrollOwner = parent as ScrollViewer;
            }
        }

        private void ScrollOwner_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.IsVirtualizing)
                this.InvalidateMeasure();
        }
        #endregion

        #region Zoom and scrolling
        /// <summary>Returns/sets the zoom factor: 1 is 100 %.</summary>
        [Category("Behavior"), DefaultValue(1.0)]
        public double Zoom
        {
            get
            {
                return this.zoom;
            }
            set
            {
                if (value > 0.0 && this.zoom != value)
                {
                    this.zoom = value;
                    this.LayoutTransform = (value == 1.0) ? Transform.Identity : new ScaleTransform(value, value);
                    this.InvalidateMeasure();
                }
            }
        }

        /// <summary>Zooms and scrolls so that the rectangle, in diagram coordinates, fills the view.</summary>
        public void ZoomRectangle(Rect rect)
        {
            if (rect.IsEmpty || rect.Width <= 0.0 || rect.Height <= 0.0)
                return;
            double ratio = Math.Min(this.ViewportWidth / rect.Width, this.ViewportHeight / rect.Height);
            if (ratio <= 0.0 || double.IsInfinity(ratio) || double.IsNaN(ratio))
                return;
            this.Zoom = ratio;
            this.UpdateLayout();
            this.SetHorizontalOffset(rect.Left * this.zoom);
            this.SetVerticalOffset(rect.Top * this.zoom);
        }

        // The control is scrolled by the scroll viewer that holds it (physical scrolling of the
        // scaled control); these members read and move that scroll viewer, in screen pixels.

        public bool CanVerticallyScroll { get; set; }

        public bool CanHorizontallyScroll { get; set; }

        public double ExtentWidth
        {
            get
            {
                return (this.scrollOwner != null) ? this.scrollOwner.ExtentWidth : this.ActualWidth * this.zoom;
            }
        }

        public double ExtentHeight
        {
            get
            {
                return (this.scrollOwner != null) ? this.scrollOwner.ExtentHeight : this.ActualHeight * this.zoom;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return (this.scrollOwner != null) ? this.scrollOwner.ViewportWidth : this.ActualWidth * this.zoom;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return (this.scrollOwner != null) ? this.scrollOwner.ViewportHeight : this.ActualHeight * this.zoom;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return (this.scrollOwner != null) ? this.scrollOwner.HorizontalOffset : 0.0;
            }
        }

        public double VerticalOffset
        {
            get
            {
                return (this.scrollOwner != null) ? this.scrollOwner.VerticalOffset : 0.0;
            }
        }

        public ScrollViewer ScrollOwner
        {
            get
            {
                return this.scrollOwner;
            }
            set
            {
                if (this.scrollOwner != null)
                    this.scrollOwner.ScrollChanged -= new ScrollChangedEventHandler(this.ScrollOwner_ScrollChanged);
                this.scrollOwner = value;
                if (this.scrollOwner != null)
                    this.scrollOwner.ScrollChanged += new ScrollChangedEventHandler(this.ScrollOwner_ScrollChanged);
            }
        }

        public void SetHorizontalOffset(double offset)
        {
            if (this.scrollOwner != null)
                this.scrollOwner.ScrollToHorizontalOffset(offset);
        }

        public void SetVerticalOffset(double offset)
        {
            if (this.scrollOwner != null)
                this.scrollOwner.ScrollToVerticalOffset(offset);
        }

        public void LineUp()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.LineUp();
        }

        public void LineDown()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.LineDown();
        }

        public void LineLeft()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.LineLeft();
        }

        public void LineRight()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.LineRight();
        }

        public void PageUp()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.PageUp();
        }

        public void PageDown()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.PageDown();
        }

        public void PageLeft()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.PageLeft();
        }

        public void PageRight()
        {
            if (this.scrollOwner != null)
                this.scrollOwner.PageRight();
        }

        public void MouseWheelUp()
        {
            this.LineUp();
        }

        public void MouseWheelDown()
        {
            this.LineDown();
        }

        public void MouseWheelLeft()
        {
            this.LineLeft();
        }

        public void MouseWheelRight()
        {
            this.LineRight();
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }
        #endregion

        #region Mouse
        /// <summary>
        /// Returns the topmost hit-testable item at the point (diagram coordinates), or null.
        /// Lines are hit within 3 units so that thin links can be clicked.
        /// </summary>
        internal Item GetItemAt(Point point)
        {
            Item hit = null;
            VisualTreeHelper.HitTest(this.visual, null, result =>
            {
                Item item = (Item)result.VisualHit.GetValue(ItemProperty);
                if (item == null || !item.IsHitTestVisible)
                    return HitTestResultBehavior.Continue;
                hit = item;
                return HitTestResultBehavior.Stop;
            }, new GeometryHitTestParameters(new EllipseGeometry(point, 3.0, 3.0)));
            return hit;
        }

        /// <summary>
        /// By MouseSelection, a press on empty space starts an adorner (node or caption drawing,
        /// rubber band, zoom box) or panning; a press on an item selects it (Shift or Ctrl adds
        /// or removes) and prepares the move of the selection; a double click on a node or caption
        /// starts its in-place edit after the edit delay. The event is left unhandled, so the
        /// handlers of the page run after.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!this.IsEnabled || this.MouseSelection == MouseSelection.None)
                return;
            this.Focus();
            if (this.InPlaceEditor != null)
                this.EndInPlaceEdit();
            Point point = e.GetPosition(this);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            this.interactionCount++;
            try
            {
                if (this.MouseSelection == MouseSelection.Pan)
                {
                    this.isPanning = this.CaptureMouse();
                    this.panStart = e.GetPosition(this.scrollOwner ?? (IInputElement)this);
                    this.panStartOffset = new Point(this.HorizontalOffset, this.VerticalOffset);
                    this.Cursor = Cursors.Hand;
                    return;
                }
                if (this.MouseSelection == MouseSelection.Zoom)
                {
                    if (layer != null)
                        layer.Add(new ZoomingAdorner(this, point));
                    return;
                }
                bool extend = (Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) != ModifierKeys.None;
                Item item = this.GetItemAt(point);
                if (item != null && item.IsSelectable)
                {
                    if (extend)
                        item.IsSelected = !item.IsSelected;
                    else if (!item.IsSelected)
                    {
                        this.UnselectAll();
                        item.IsSelected = true;
                    }
                    ContentItem contentItem = item as ContentItem;
                    if (contentItem != null && e.ClickCount == 2 && this.CanEditContentItem && contentItem.IsEditable)
                    {
                        this.editTimer.Start(contentItem);
                        return;
                    }
                    if (item.IsSelected && this.CaptureMouse())
                    {
                        this.isMoveCandidate = true;
                        this.moveStart = point;
                    }
                    return;
                }
                if (!extend)
                    this.UnselectAll();
                if (layer == null)
                    return;
                this.RemovePinAdorner();
                switch (this.MouseSelection)
                {
                    case MouseSelection.Node:
                        if (this.CanDrawNode)
                            layer.Add(new NodeCreationAdorner(this, point));
                        else
                            layer.Add(new SelectionAdorner(this, point));
                        break;
                    case MouseSelection.DrawRectangle:
                        layer.Add(new NodeCreationAdorner(this, point));
                        break;
                    case MouseSelection.Caption:
                        layer.Add(new CaptionDrawAdorner(this, point));
                        break;
                    case MouseSelection.Selection:
                    case MouseSelection.Selection2:
                        layer.Add(new SelectionAdorner(this, point));
                        break;
                }
            }
            finally
            {
                this.interactionCount--;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point point = e.GetPosition(this);
            if (this.isPanning)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point current = e.GetPosition(this.scrollOwner ?? (IInputElement)this);
                    this.SetHorizontalOffset(this.panStartOffset.X - (current.X - this.panStart.X));
                    this.SetVerticalOffset(this.panStartOffset.Y - (current.Y - this.panStart.Y));
                }
                else
                    this.EndMouseAction();
                return;
            }
            if (this.isMoveCandidate)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                    this.MoveSelection(point);
                else
                    this.EndMouseAction();
                return;
            }
            if (e.LeftButton == MouseButtonState.Released)
                this.Hover(point);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.EndMouseAction();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            this.EndMouseAction();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.toolTipController.Hover(this, null, e.GetPosition(this));
            if (this.pinAdorner != null && !this.IsMouseOverPin)
            {
                Rect bounds = this.pinAdorner.Node.Bounds;
                bounds.Inflate(this.PinSize, this.PinSize);
                if (!bounds.Contains(e.GetPosition(this)))
                    this.RemovePinAdorner();
            }
        }

        /// <summary>
        /// Shows the pins of the linkable node under the pointer, so that a link can be drawn from
        /// them, and the tooltip of the item under it.
        /// </summary>
        private void Hover(Point point)
        {
            Item item = this.GetItemAt(point);
            this.toolTipController.Hover(this, item, point);
            Node node = item as Node;
            bool showPins = node != null && node.IsOutLinkable && (this.MouseSelection != MouseSelection.None && this.MouseSelection != MouseSelection.Pan && this.MouseSelection != MouseSelection.Zoom);
            if (!showPins)
            {
                if (!this.IsMouseOverPin)
                    this.RemovePinAdorner();
                return;
            }
            this.ShowPinAdorner(node);
        }

        /// <summary>
        /// Shows the pins of the node unless they are shown already: on hover, and on the node under
        /// a link being drawn or a link end being moved, so that it can be dropped on a pin.
        /// </summary>
        internal void ShowPinAdorner(Node node)
        {
            if (this.pinAdorner != null && this.pinAdorner.Node == node)
                return;
            this.RemovePinAdorner();
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                this.pinAdorner = new PinAdorner(this, node);
                layer.Add(this.pinAdorner);
            }
        }

        /// <summary>
        /// The node under point (diagram coordinates) for a link being drawn or a link end being
        /// moved: the node with a shown pin there, as pins sit on a node's edges and half of one
        /// lies outside the node's bounds, or else the topmost hit-testable node whose bounds,
        /// turned with the node, contain point.
        /// </summary>
        internal Node GetNodeAt(Point point)
        {
            Node node = (this.pinAdorner != null) ? this.pinAdorner.Node : null;
            if (node != null && (node.GetInPinAt(point) != null || node.GetOutPinAt(point) != null))
                return node;
            for (int i = this.Items.Count - 1; i >= 0; i--)
            {
                node = this.Items[i] as Node;
                if (node == null || !node.IsHitTestVisible)
                    continue;
                Point local = BorderPointExtractor.RotatePoint(point, BorderPointExtractor.GetCenter(node.Bounds), -node.RotationAngle);
                if (node.Bounds.Contains(local))
                    return node;
            }
            return null;
        }

        private void RemovePinAdorner()
        {
            if (this.pinAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                    layer.Remove(this.pinAdorner);
                this.pinAdorner = null;
                this.IsMouseOverPin = false;
                this.HitPin = null;
            }
        }

        /// <summary>
        /// Moves the selected nodes and captions by the drag offset (snapped to the grid when
        /// GridSnap is set), then raises SelectedItemsLayouting with the items at their new place.
        /// A cancelled step puts them back. The steps are not recorded: the end of the move
        /// records one layout task per item.
        /// </summary>
        private void MoveSelection(Point point)
        {
            if (!this.IsMoving)
            {
                if (Math.Abs(point.X - this.moveStart.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(point.Y - this.moveStart.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                this.IsMoving = true;
                this.RemovePinAdorner();
                this.moveStartLocations = new Dictionary<ContentItem, Point>();
                this.otherStartLocations = new Dictionary<ContentItem, Point>();
                foreach (ContentItem contentItem in this.Items.OfType<ContentItem>())
                {
                    // An owned caption is left to its owner when docked, or when the owner (for
                    // a link, one of its nodes) moves with it, so that it moves once.
                    Caption caption = contentItem as Caption;
                    if (!contentItem.IsSelected || (caption != null && caption.Owner != null && (caption.Dock != DockStyle.None || IsMovedWith(caption.Owner))))
                        this.otherStartLocations[contentItem] = contentItem.Location;
                    else
                        this.moveStartLocations[contentItem] = contentItem.Location;
                }
                this.savedSkipUndo = this.TaskManager.SkipUndo;
                this.TaskManager.SkipUndo = true;
            }
            double dx = point.X - this.moveStart.X;
            double dy = point.Y - this.moveStart.Y;
            Dictionary<ContentItem, Point> previous = new Dictionary<ContentItem, Point>();
            this.interactionCount++;
            this.movedLinks = new HashSet<Link>();
            foreach (KeyValuePair<ContentItem, Point> pair in this.moveStartLocations)
            {
                ContentItem contentItem = pair.Key;
                Point location = pair.Value;
                if (contentItem.IsXMoveable)
                    location.X += dx;
                if (contentItem.IsYMoveable)
                    location.Y += dy;
                if (this.GridSnap)
                    location = this.SnapToGrid(location);
                location = new Point(Math.Max(0.0, location.X), Math.Max(0.0, location.Y));
                previous[contentItem] = contentItem.Location;
                contentItem.Location = location;
            }
            SelectedItemsLayoutingEventArgs args = new SelectedItemsLayoutingEventArgs();
            this.RaiseSelectedItemsLayouting(args);
            if (args.Cancel.Cancel)
            {
                this.movedLinks.Clear();
                foreach (KeyValuePair<ContentItem, Point> pair in previous)
                    pair.Key.Location = pair.Value;
            }
            this.movedLinks = null;
            this.interactionCount--;
        }

        private static bool IsMovedWith(Item owner)
        {
            Link link = owner as Link;
            return (link != null) ? (link.Org.IsSelected || link.Dst.IsSelected) : owner.IsSelected;
        }

        /// <summary>
        /// True, once per pass of a drag, for a link whose other node is moved by the same drag:
        /// the first of its two nodes to move carries it whole (see Node.Location).
        /// </summary>
        internal bool IsCarriedLink(Link link, Node other)
        {
            return (this.movedLinks != null) && this.moveStartLocations.ContainsKey(other) && this.movedLinks.Add(link);
        }

        /// <summary>
        /// Ends panning or moving. A move is recorded as one ItemLayout action: each item goes
        /// back to its start, undo-free, and is then set to its end place while recording.
        /// </summary>
        private void EndMouseAction()
        {
            if (this.isPanning)
            {
                this.isPanning = false;
                this.ClearValue(CursorProperty);
            }
            if (this.IsMoving)
            {
                this.IsMoving = false;
                this.TaskManager.SkipUndo = this.savedSkipUndo;
                Dictionary<ContentItem, Point> starts = this.moveStartLocations;
                // Items that a SelectedItemsLayouting handler moved along are recorded too.
                foreach (KeyValuePair<ContentItem, Point> pair in this.otherStartLocations)
                {
                    if (pair.Key.AddFlow == this && pair.Key.Location != pair.Value)
                        starts[pair.Key] = pair.Value;
                }
                this.otherStartLocations = null;
                if (this.TaskManager.IsRecording)
                {
                    // The end places are all read before any item goes back, because an item
                    // going back carries the captions and links that follow it.
                    this.TaskManager.SkipUndo = true;
                    Dictionary<ContentItem, Point> ends = starts.Keys.ToDictionary(item => item, item => item.Location);
                    this.movedLinks = new HashSet<Link>();
                    foreach (KeyValuePair<ContentItem, Point> pair in starts)
                        pair.Key.Location = pair.Value;
                    this.TaskManager.SkipUndo = this.savedSkipUndo;
                    // Marked open with AddToLastAction, the action is not closed by the internal
                    // action that each Location setter ends.
                    this.TaskManager.BeginInternalAction(Action.ItemLayout);
                    this.TaskManager.AddToLastAction();
                    this.movedLinks = new HashSet<Link>();
                    foreach (KeyValuePair<ContentItem, Point> pair in ends)
                        pair.Key.Location = pair.Value;
                    this.movedLinks = null;
                    this.TaskManager.EndAction();
                    this.TaskManager.EndInternalAction();
                }
                this.moveStartLocations = null;
            }
            this.isMoveCandidate = false;
            if (this.IsMouseCaptured)
                this.ReleaseMouseCapture();
        }
        #endregion
    }
}

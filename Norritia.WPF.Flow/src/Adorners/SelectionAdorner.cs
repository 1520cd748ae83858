/*
 * Rubber-band selection drawn over an AddFlow control. It starts at a given point, grows with
 * left-button mouse moves, and on mouse up selects the items wholly inside the box, then removes
 * itself from the adorner layer. The box is a styled Rectangle on a transparent Canvas, which is
 * the adorner's only visual child. IsSelecting on the control is set true at construction and
 * false on mouse up or lost capture. While auto scroll runs, timer ticks scroll, redraw the box
 * and reselect.
 */
using Adorners;
using Norritia.WPF.Flow;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Adorners
{
    internal class SelectionAdorner : Adorner
    {
        private Point startPoint;
        private Point endPoint;
        private AddFlow addFlow;
        private Rectangle selectionRectangle;
        private Canvas canvas;
        private VisualCollection visuals;
        internal SelectionAdorner(AddFlow addFlow, Point startPoint)
            : base(addFlow)
        {
            this.addFlow = addFlow;
            this.startPoint = startPoint;
            // The end point starts equal to the start point, so the box is empty until the mouse
            // moves.
            this.endPoint = startPoint;
            this.canvas = new Canvas();
            // The background is transparent rather than null so the canvas is hit-testable over
            // its whole area.
            this.canvas.Background = Brushes.Transparent;
            this.visuals = new VisualCollection(this);
            this.visuals.Add(this.canvas);
            this.selectionRectangle = new Rectangle();
            this.selectionRectangle.Style = this.addFlow.FindResource("SelectionBox") as Style;
            // A failed resource lookup is swallowed, so the rectangle keeps the default
            // "SelectionBox" style and construction never throws.
            try
            {
                this.selectionRectangle.Style = this.addFlow.SelectionBoxStyle ?? (this.addFlow.FindResource("") as Style);
            }
            catch
            {
            }
            this.canvas.Children.Add(this.selectionRectangle);
            this.addFlow.IsSelecting = true;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // The collection holds only the canvas, so the count is 1 and GetVisualChild is
                // asked for index 0.
                return this.visuals.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.visuals[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The canvas is arranged to the full adorner size so the box can be drawn anywhere
            // over the control.
            this.canvas.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The mouse is captured on the first drag move so later moves and the mouse up
                // still arrive outside the adorner.
                if (!base.IsMouseCaptured)
                {
                    base.CaptureMouse();
                }
                this.endPoint = e.GetPosition(this);
                // When TryStart returns true, the timer ticks update the box and selection;
                // otherwise both happen here at once.
                if (!this.addFlow.AutoScrollManager.TryStart(this.addFlow, new EventHandler(this.TimerScrollOnTick)))
                {
                    this.UpdateBox();
                    if (this.addFlow.CanSelectOnMouseMove)
                    {
                        this.SelectItemsInBox(this.addFlow);
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // The final selection runs on mouse up whether or not CanSelectOnMouseMove allowed
            // live selection during the drag.
            this.SelectItemsInBox(this.addFlow);
            this.addFlow.IsSelecting = false;
            if (base.IsMouseCaptured)
            {
                base.ReleaseMouseCapture();
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.addFlow);
            if (layer != null)
            {
                layer.Remove(this);
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            // Capture can be lost without a mouse up, and then the adorner ends without a final
            // selection.
            base.OnLostMouseCapture(e);
            this.addFlow.IsSelecting = false;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.addFlow);
            if (layer != null)
            {
                layer.Remove(this);
            }
        }

        /// <summary>
        /// Places the box between startPoint and endPoint, in control coordinates like the canvas.
        /// </summary>
        private void UpdateBox()
        {
            Rect rect = new Rect(this.startPoint, this.endPoint);
            Canvas.SetLeft(this.selectionRectangle, rect.Left);
            Canvas.SetTop(this.selectionRectangle, rect.Top);
            this.selectionRectangle.Width = rect.Width;
            this.selectionRectangle.Height = rect.Height;
        }

        /// <summary>
        /// Selects the items in the box and deselects the others. The box is in diagram
        /// coordinates, the control's own. An item must lie fully inside; captions are taken only
        /// with MouseSelection.Selection2. Unselectable items are left as they are. A link is
        /// measured by its points.
        /// </summary>
        private void SelectItemsInBox(AddFlow addFlow)
        {
            Rect box = new Rect(this.startPoint, this.endPoint);
            bool captions = addFlow.MouseSelection == MouseSelection.Selection2;
            // The loop runs over a copy of Items, so it is unaffected if setting IsSelected
            // changes the collection.
            foreach (Item item in addFlow.Items.ToArray())
            {
                if (!item.IsSelectable)
                {
                    continue;
                }
                Rect bounds = AddFlow.GetItemExtent(item);
                if (bounds.IsEmpty)
                {
                    continue;
                }
                // Example: with box (0,0)-(100,100), an item with bounds (10,10,50,50) lies inside
                // and is selected. An item sticking out by any amount is deselected, and a caption
                // inside is deselected unless captions is true.
                bool inBox = box.Contains(bounds) && (captions || !(item is Caption));
                // Only differing values are written, so items whose state already matches are left
                // untouched.
                if (item.IsSelected != inBox)
                {
                    item.IsSelected = inBox;
                }
            }
        }

        private void TimerScrollOnTick(object sender, EventArgs args)
        {
            // Each tick scrolls one step, then redraws the box from the fixed start point to the
            // last mouse point.
            this.addFlow.AutoScrollManager.ScrollStep(this.addFlow, false);
            this.UpdateBox();
            if (this.addFlow.CanSelectOnMouseMove)
            {
                this.SelectItemsInBox(this.addFlow);
            }
        }
    }
}

/*
 * Lets the user drag out a new node on the flow control. The constructor fixes the start corner
 * and sets IsCreatingNode. Each mouse move with the left button down tracks the opposite corner
 * and draws a preview in the flow's NodeModel shape. Mouse up removes the adorner, clears
 * IsCreatingNode and adds a node when the drag is large enough. Losing mouse capture also removes
 * the adorner and clears the flag. While dragging, the auto-scroll manager can call
 * TimerScrollOnTick to scroll and redraw.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
namespace Adorners
{
  // adorner de creacion de nodo
  internal class NodeCreationAdorner : Adorner
  {
    /// <summary>
    /// No node is created only when the drag is below this on both axes: a 6 by 30 drag still
    /// creates a node, a 6 by 8 drag does not.
    /// </summary>
    private const double MinSize = 10;
    private Norritia.WPF.Flow.AddFlow flow;
    private Point startPoint;
    private Point endPoint;

    internal NodeCreationAdorner(Norritia.WPF.Flow.AddFlow addFlow, Point start)
      : base(addFlow)
    {
      this.flow = addFlow;
      // The start is snapped here and endPoint is snapped in OnMouseMove, so with GridSnap on both
      // corners of the new node lie on the grid.
      if (this.flow.GridSnap) start = this.flow.SnapToGrid(start);
      this.startPoint = start;
      this.endPoint = start;
      this.flow.IsCreatingNode = true;
    }

    private void TimerScrollOnTick(object sender, EventArgs args)
    {
      // Checking the flag makes a tick that arrives after creation has ended do nothing.
      if (this.flow.IsCreatingNode)
      {
        this.flow.AutoScrollManager.ScrollStep(this.flow, true);
        this.InvalidateVisual();
      }
    }

    protected override void OnRender(DrawingContext dc)
    {
      base.OnRender(dc);
      Norritia.WPF.Flow.Node node = this.flow.NodeModel;
      Pen pen = new Pen(node.Stroke, node.StrokeThickness);
      Rect rect = new Rect(this.startPoint, this.endPoint);
      Geometry geometry = node.BuildGeometry(node.Geometry, rect);
      dc.DrawGeometry(node.Fill, pen, geometry);
      // The transparent fill covers the whole adorner so every point of it is hit-testable and it
      // keeps getting mouse input away from the preview.
      dc.DrawRectangle(Brushes.Transparent, null, new Rect(this.RenderSize));
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (e.LeftButton == MouseButtonState.Pressed)
      {
        if (!this.IsMouseCaptured)
        {
          CaptureMouse();
        }
        this.endPoint = e.GetPosition(this);
        // Clamped so the node cannot extend left of or above the origin: a pointer at (-15, 40)
        // gives an end corner of (0, 40).
        this.endPoint = new Point(System.Math.Max(0, this.endPoint.X), System.Math.Max(0, this.endPoint.Y));
        if (this.flow.GridSnap) this.endPoint = this.flow.SnapToGrid(this.endPoint);
        // When TryStart returns true, the redraw is left to TimerScrollOnTick; otherwise the
        // preview is redrawn at once.
        if (!this.flow.AutoScrollManager.TryStart(this.flow, new EventHandler(this.TimerScrollOnTick))) this.InvalidateVisual();
      }
      else if (this.IsMouseCaptured)
      {
        ReleaseMouseCapture();
      }
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
      if (this.IsMouseCaptured)
      {
        ReleaseMouseCapture();
      }
      AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.flow);
      if (!(layer == null)) layer.Remove(this);
      this.flow.IsCreatingNode = false;
      bool create = true;
      if (System.Math.Abs(this.endPoint.X - this.startPoint.X) < MinSize && System.Math.Abs(this.endPoint.Y - this.startPoint.Y) < MinSize) create = false;
      if (create)
      {
        Rect rect = new Rect(this.startPoint, this.endPoint);
        this.flow.IsAddingInteractively = true;
        Norritia.WPF.Flow.Node node = new Norritia.WPF.Flow.Node(rect.Left, rect.Top, rect.Width, rect.Height, null, this.flow);
        this.flow.AddCreatedNode(node);
        this.flow.IsAddingInteractively = false;
        if (node != null)
        {
          // The node is selected only if it is found in Items after AddCreatedNode and is
          // selectable, and all other items are unselected first.
          if (this.flow.Items.Contains(node))
          {
            if (node.IsSelectable)
            {
              this.flow.UnselectAll();
              node.IsSelected = true;
            }
          }
        }
      }
    }

    protected override void OnLostMouseCapture(MouseEventArgs e)
    {
      base.OnLostMouseCapture(e);
      AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.flow);
      if (!(layer == null)) layer.Remove(this);
      this.flow.IsCreatingNode = false;
    }
  }

}

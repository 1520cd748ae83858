/*
 * Draws a cause-and-effect diagram over four horizontal bands, each 125 units high, painted once
 * into a single drawing visual added to the control. Each node carries its band name in its Tag,
 * and a coloured title bar chosen from that name is drawn into a child visual of the node. The bar
 * is drawn at absolute coordinates taken from the node's location and size, so the
 * SelectedItemsLayouting handler redraws the bar of every selected node to keep it on the node.
 * The constructor applies the control's template before the lanes and nodes are added.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Norritia.WPF.Flow;

namespace DemoFlow
{
  public partial class CauseEffect : Page
  {
    public CauseEffect()
    {
      InitializeComponent();
      addflow.ApplyTemplate();
      CreateLanes(addflow);
      CreateDiagram(addflow);
    }

    /// <summary>
    /// Each selected node's bar is redrawn from its current location and width. Child 0 of the
    /// node's visual is read as the bar that InsertTitleBar appended.
    /// </summary>
    private void addflow_SelectedItemsLayouting(object sender, SelectedItemsLayoutingEventArgs e)
    {
      AddFlow addflow = sender as AddFlow;
      //redraw decoration visuals for currently selected nodes
      Node[] nodes = addflow.SelectedItems.OfType<Node>().ToArray();
      foreach (Node node in nodes)
      {
        DrawingVisual dv = node.Visual.Children[0] as DrawingVisual;
        VisualizeChild(dv, node);
      }
    }

    /// <summary>
    /// Bands alternate LemonChiffon and Ivory from y 0 to 500 at width 1000. A navy line marks each
    /// band's lower edge at 125, 250, 375 and 500, and each title sits at x 700, 25 units above
    /// that edge. The rectangles use a transparent pen, so only the navy lines show as borders.
    /// </summary>
    private void CreateLanes(AddFlow addflow)
    {
      DrawingVisual dv = new DrawingVisual();
      DrawingContext dc = dv.RenderOpen();
      Pen pen = new Pen(Brushes.Navy, 1);
      dc.DrawRectangle(Brushes.LemonChiffon, new Pen(Brushes.Transparent, 1), new Rect(0, 0, 1000, 125));
      DisplayLaneTitle(dc, "Financial", new Point(700, 100));
      dc.DrawLine(pen, new Point(0, 125), new Point(1000, 125));
      dc.DrawRectangle(Brushes.Ivory, new Pen(Brushes.Transparent, 1), new Rect(0, 125, 1000, 125));
      DisplayLaneTitle(dc, "Customer", new Point(700, 225));
      dc.DrawLine(pen, new Point(0, 250), new Point(1000, 250));
      dc.DrawRectangle(Brushes.LemonChiffon, new Pen(Brushes.Transparent, 1), new Rect(0, 250, 1000, 125));
      DisplayLaneTitle(dc, "Internal", new Point(700, 350));
      dc.DrawLine(pen, new Point(0, 375), new Point(1000, 375));
      dc.DrawRectangle(Brushes.Ivory, new Pen(Brushes.Transparent, 1), new Rect(0, 375, 1000, 125));
      DisplayLaneTitle(dc, "Learning", new Point(700, 475));
      dc.DrawLine(pen, new Point(0, 500), new Point(1000, 500));
      dc.Close();
      addflow.Visual.Children.Add(dv);
    }

    private void DisplayLaneTitle(DrawingContext dc, string title, Point position)
    {
      // Titles use the invariant culture and 20-unit Times New Roman, and the given point is the
      // top-left of the text.
      FormattedText ft = new FormattedText(title, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Times New Roman"), 20, Brushes.Navy);
      dc.DrawText(ft, position);
    }

    private void CreateDiagram(AddFlow addflow)
    {
      // model

      addflow.NodeModel.Fill = Brushes.Lavender;
      addflow.NodeModel.Stroke = Brushes.Orange;
      addflow.NodeModel.StrokeThickness = 3;
      addflow.NodeModel.TextPosition = TextPosition.CenterBottom;
      addflow.NodeModel.TextMargin = new Thickness(0, 10, 0, 10);
      addflow.NodeModel.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));
      // Nodes may move and resize only horizontally, so each stays in the band that its y
      // coordinate puts it in.
      addflow.NodeModel.IsYMoveable = false;
      addflow.NodeModel.IsYSizeable = false;
      addflow.NodeModel.OutConnectionMode = ConnectionMode.Anywhere;
      addflow.NodeModel.InConnectionMode = ConnectionMode.Anywhere;

      addflow.LinkModel.StrokeThickness = 3;

      // diagram

      Node node = new Node(525, 25, 150, 75, "Control expenditure growth", addflow);
      // The Tag names the band that y 25 falls in, and VisualizeChild picks the bar colour from
      // it. Each later node follows the same pattern, placed 25 units below its band's top (150,
      // 275 or 400).
      node.SetValue(FrameworkElement.TagProperty, "Financial");
      // The bar visual is built before AddNode, so it is already a child when the node is added.
      InsertTitleBar(node);
      addflow.AddNode(node);

      Node node1 = new Node(275, 25, 150, 75, "Improve product contribution", addflow);
      node1.SetValue(FrameworkElement.TagProperty, "Financial");
      InsertTitleBar(node1);
      addflow.AddNode(node1);

      Node node2 = new Node(25, 25, 150, 75, "Maintain profitable growth", addflow);
      node2.SetValue(FrameworkElement.TagProperty, "Financial");
      InsertTitleBar(node2);
      addflow.AddNode(node2);

      Node node3 = new Node(25, 150, 150, 75, "Achieve 95% customer satisfaction", addflow);
      node3.SetValue(FrameworkElement.TagProperty, "Customer");
      InsertTitleBar(node3);
      addflow.AddNode(node3);

      Node node4 = new Node(25, 400, 150, 75, "Recruit Management internally", addflow);
      node4.SetValue(FrameworkElement.TagProperty, "Learning");
      InsertTitleBar(node4);
      addflow.AddNode(node4);

      Node node5 = new Node(275, 400, 150, 75, "Retain the best people", addflow);
      node5.SetValue(FrameworkElement.TagProperty, "Learning");
      InsertTitleBar(node5);
      addflow.AddNode(node5);

      Node node6 = new Node(25, 275, 150, 75, "Improve Product Quality", addflow);
      node6.SetValue(FrameworkElement.TagProperty, "Internal");
      InsertTitleBar(node6);
      addflow.AddNode(node6);

      Node node7 = new Node(275, 275, 150, 75, "Improve sales lead generation", addflow);
      node7.SetValue(FrameworkElement.TagProperty, "Internal");
      InsertTitleBar(node7);
      addflow.AddNode(node7);

      Node node8 = new Node(275, 150, 150, 75, "Improve customer loyalty", addflow);
      node8.SetValue(FrameworkElement.TagProperty, "Customer");
      InsertTitleBar(node8);
      addflow.AddNode(node8);

      // The first seven links keep their default points. Only the three links between the
      // Financial nodes get fixed points.
      Link link;
      link = AddLink(addflow, node4, node5);
      link = AddLink(addflow, node5, node6);
      link = AddLink(addflow, node5, node7);
      link = AddLink(addflow, node6, node3);
      link = AddLink(addflow, node3, node2);
      link = AddLink(addflow, node7, node);
      link = AddLink(addflow, node3, node8);

      link = AddLink(addflow, node, node1);
      // Node's left edge is at x 525 and node1's right edge is at 425 (275 + 150). Setting points
      // 0 and 1 at y 50 makes this link a straight horizontal line between them.
      link.SetPoint(new Point(525, 50), 0);
      link.SetPoint(new Point(425, 50), 1);

      link = AddLink(addflow, node1, node2);
      // The same applies to node1 (left edge 275) and node2 (right edge 175).
      link.SetPoint(new Point(275, 50), 0);
      link.SetPoint(new Point(175, 50), 1);

      // This third Financial link also joins node to node2, across the span where node1 sits (y 25
      // to 100). Its ends are set lower, at y 85, and an extra point at (350, 120) lies below
      // node1's bottom edge.
      link = AddLink(addflow, node, node2);
      link.SetPoint(new Point(525, 85), 0);
      link.SetPoint(new Point(175, 85), 1);
      link.AddPoint(new Point(350, 120));

      this.addflow.CanDrawNode = false;
    }

    /// <summary>
    /// Creates a link with no text from org to dst and registers it. The link is returned so
    /// callers can set its points.
    /// </summary>
    private Link AddLink(AddFlow addflow, Node org, Node dst)
    {
      Link link = new Link(org, dst, null, addflow);
      addflow.AddLink(link);
      return link;
    }

    // draw a title bar
    private void InsertTitleBar(Node node)
    {
      DrawingVisual dv = new DrawingVisual();
      VisualizeChild(dv, node);
      // The bar visual is appended to the node's visual children. The layouting handler later
      // looks for it at index 0.
      node.Visual.Children.Add(dv);
    }

    /// <summary>
    /// RenderOpen discards the visual's previous content, so each call draws the bar from scratch.
    /// The bar is inset by half the stroke thickness so it sits inside the border. Example: with
    /// the model's stroke of 3 and a node at (525, 25) with width 150, the rectangle is at (526.5,
    /// 26.5) with width 147 and height 15.
    /// </summary>
    private void VisualizeChild(DrawingVisual dv, Node node)
    {
      DrawingContext dc = dv.RenderOpen();
      Brush barBrush = null;
      // The Tag is read as a local value. An unset Tag comes back as a non-string and becomes
      // null. Any value other than the four band names leaves barBrush null, and with a null pen
      // nothing is drawn.
      switch (node.ReadLocalValue(FrameworkElement.TagProperty) as String)
      {
        case "Financial": barBrush = Brushes.Gold; break;
        case "Internal": barBrush = Brushes.LimeGreen; break;
        case "Learning": barBrush = Brushes.SteelBlue; break;
        case "Customer": barBrush = Brushes.LightSalmon; break;
      }
      // title bar
      double thickness = node.StrokeThickness == 0 ? 0d : node.StrokeThickness / 2;
      Rect rectangle = new Rect(node.Location.X + thickness, node.Location.Y + thickness, node.Size.Width - 2 * thickness, 15);
      dc.DrawRectangle(barBrush, null, rectangle);
      dc.Close();
    }
  }
}

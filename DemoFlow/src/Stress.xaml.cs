/*
 * Builds large random chains of linked nodes. The constructor switches the control to
 * virtualizing, no undo, interactive-only events and no link jumps. The Go button adds a chain
 * inside a square area. Other buttons clear the diagram, zoom to fit its extent or reset the zoom,
 * and the two radio buttons flip virtualization and undo.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Norritia.WPF.Flow;

namespace DemoFlow
{
  public partial class Stress : Page
  {
    public Stress()
    {
      InitializeComponent();

      addflow.IsVirtualizing = true;
      addflow.TaskManager.CanUndoRedo = false;
      addflow.IsInteractiveEventsOnly = true;
      addflow.CanShowJumps = false;
      addflow.Background = Brushes.Lavender;
      addflow.LinkModel.StrokeThickness = 0.5;
      addflow.LinkModel.ArrowGeometryDst = Geometry.Parse("M0,0 4,2 0,4 Z");

      // The radio buttons are set from the flags only once. Their click handlers flip the flags
      // rather than read IsChecked.
      radioButtonVirtualization.IsChecked = addflow.IsVirtualizing;
      radioButtonUndoRedoAllowed.IsChecked = addflow.TaskManager.CanUndoRedo;
    }

    private void CommandResetOnClick(object sender, RoutedEventArgs args)
    {
      addflow.Clear();
    }

    private void CommandGoOnClick(object sender, RoutedEventArgs args)
    {
      // Empty or non-numeric text is reported, and nothing is created.
      int nodes;
      double area;
      try
      {
        nodes = int.Parse(textBoxNodes.Text);
        area = double.Parse(textBoxAreaSize.Text);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, this.Title);
        return;
      }
      // Node size is fixed at 40, and the area is square, with the same size used for x and y.
      double nodesize = 40;
      this.RandomCreation(nodes, area, area, nodesize);
    }

    private void CommandZoomAutofitOnClick(object sender, RoutedEventArgs args)
    {
      Point pt = addflow.Origin;
      Size size = addflow.Extent;
      addflow.ZoomRectangle(new Rect(pt.X, pt.Y, size.Width, size.Height));
    }

    private void CommandNoZoomOnClick(object sender, RoutedEventArgs args)
    {
      addflow.Zoom = 1;
    }

    private void radioButtonVirtualization_Click(object sender, RoutedEventArgs e)
    {
      addflow.IsVirtualizing = !addflow.IsVirtualizing;
    }

    private void radioButtonUndoRedoAllowed_Click(object sender, RoutedEventArgs e)
    {
      addflow.TaskManager.CanUndoRedo = !addflow.TaskManager.CanUndoRedo;
    }

    /// <summary>
    /// Adds maxnodes + 1 nodes, each linked to the one before. The whole batch runs inside
    /// BeginUpdate/EndUpdate, and it is grouped as one undo action (code 1001) only when undo is
    /// on.
    /// </summary>
    private void RandomCreation(int maxnodes, double xarea, double yarea, double nodesize)
    {
      if (addflow.TaskManager.CanUndoRedo)
        addflow.TaskManager.BeginAction(1001);
      addflow.BeginUpdate();

      Random rand = new Random();
      // The start point has whole-number coordinates in [0, area), with the area truncated to int.
      double x = rand.Next(0, (int)xarea), y = rand.Next(0, (int)yarea);
      double w = nodesize, h = nodesize;
      Node nodeorg = new Node(x, y, w, h, null, addflow);
      addflow.AddNode(nodeorg);
      for (int i = 0; i < maxnodes; i++)
      {
        int coin = rand.Next(0, 1000);
        // One sign is drawn per step and used for both axes, and each axis steps by 0 to 999.
        int sgn = coin < 500 ? 1 : -1;
        double dx = rand.Next(0, 1000), dy = rand.Next(0, 1000);

        x += sgn * dx;
        // A step past an edge is reflected by twice its size: x 100 with sign -1 and dx 300 gives
        // -200, then 400. If the result then exceeds the area, it is pulled back by 2 dx again,
        // and Math.Max below clamps any negative result to 0. So x and y stay within [0, area].
        if (x < 0)
          x += 2 * dx;
        if (x > xarea)
          x -= 2 * dx;

        y += sgn * dy;
        if (y < 0)
          y += 2 * dy;
        if (y > yarea)
          y -= 2 * dy;

        x = Math.Max(0, x);
        y = Math.Max(0, y);

        w = nodesize;
        h = nodesize;
        Node node = new Node(x, y, w, h, null, addflow);
        addflow.AddNode(node);

        Link link = new Link(nodeorg, node, null, addflow);
        addflow.AddLink(link);

        nodeorg = node;
      }

      addflow.EndUpdate();
      if (addflow.TaskManager.CanUndoRedo)
        addflow.TaskManager.EndAction();
    }
  }
}

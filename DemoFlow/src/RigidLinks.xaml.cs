/*
 * Moves nodes together with the nodes linked to them. When a selected node moves, every node
 * reachable from it along links, followed from origin to destination, is shifted by the same
 * amount. Two attached properties mark links as rigid (true by default) and nodes as already moved
 * in the current pass. The mouse-down handler records the first selected node's location. Each
 * layouting event while moving measures the offset from that stored location and then stores the
 * new location for the next event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Norritia.WPF.Flow;

namespace DemoFlow
{
  public partial class RigidLinks : Page
  {
    private Point ptPrior;

    public RigidLinks()
    {
      InitializeComponent();
      addflow.ApplyTemplate();
      CreateDiagram();
      addflow.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(addflow_MouseLeftButtonDown);
    }

    private static readonly DependencyProperty IsRigidProperty = DependencyProperty.RegisterAttached("IsRigid", typeof(Boolean), typeof(RigidLinks), new System.Windows.PropertyMetadata(true));

    public static bool GetIsRigid(DependencyObject link)
    {
      if (link == null)
        return false;
      else
        return (Boolean)link.GetValue(IsRigidProperty);
    }

    public static void SetIsRigid(DependencyObject link, bool value)
    {
      if (link != null)
        link.SetValue(IsRigidProperty, value);
    }

    /// <summary>
    /// Marks nodes already moved during one layout event, so a node reachable by two paths moves
    /// once and cycles end.
    /// </summary>
    private static readonly DependencyProperty IsVisitedProperty = DependencyProperty.RegisterAttached("IsVisited", typeof(Boolean), typeof(RigidLinks), new System.Windows.PropertyMetadata(false));

    public static bool GetIsVisited(DependencyObject node)
    {
      if (node == null)
        return false;
      else
        return (Boolean)node.GetValue(IsVisitedProperty);
    }

    public static void SetIsVisited(DependencyObject node, bool value)
    {
      if (node != null)
        node.SetValue(IsVisitedProperty, value);
    }

    private void addflow_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // remember location of selected node if any
      Node[] selectedNodes = addflow.SelectedItems.OfType<Node>().ToArray();
      if (selectedNodes.Count() > 0)
      {
        Node node = selectedNodes[0];
        this.ptPrior = node.Location;
      }
    }

    private void addflow_SelectedItemsLayouting(object sender, SelectedItemsLayoutingEventArgs e)
    {
      // move rigid neighbors at the same time
      if (addflow.IsMoving)
      {
        double dx = 0, dy = 0;
        // Flags persist from the previous event, so every node is cleared before each pass.
        Node[] nodes = addflow.Items.OfType<Node>().ToArray();
        foreach (Node node in nodes)
          SetIsVisited(node, false);
        Node[] selectedNodes = addflow.SelectedItems.OfType<Node>().ToArray();
        if (selectedNodes.Count() > 0)
        {
          Node node = selectedNodes[0];
          Point pt = node.Location;
          // Example: ptPrior (200, 50) with the node now at (210, 45) gives dx 10 and dy -5.
          // ptPrior then becomes (210, 45), so the next event yields only the further motion. With
          // nothing selected, both stay 0.
          dx = pt.X - ptPrior.X;
          dy = node.Location.Y - ptPrior.Y;
          ptPrior = node.Location;
        }
        // Every selected node starts its own propagation, using the first selected node's offset.
        foreach (Node node in selectedNodes)
          MoveNodesLinkedViaRigidLinks(node, dx, dy);
      }
    }

    private void CreateDiagram()
    {
      AddNode(addflow, 200, 50, 50, 50);
      AddNode(addflow, 100, 150, 50, 50);
      AddNode(addflow, 300, 150, 50, 50);
      AddNode(addflow, 100, 250, 50, 50);
      AddNode(addflow, 300, 250, 50, 50);
      AddNode(addflow, 500, 50, 50, 50);
      AddNode(addflow, 500, 150, 50, 50);
      AddNode(addflow, 400, 250, 50, 50);
      AddNode(addflow, 600, 250, 50, 50);

      // nodes[0] to nodes[8] are taken in the order the nodes were added. Node 2 is reached from
      // node 0 both directly and through nodes 1 and 3, which is where the visited flag matters.
      // Nodes 5 to 8 form a separate tree.
      Node[] nodes = addflow.Items.OfType<Node>().ToArray();
      AddLink(addflow, nodes[0], nodes[1]);
      AddLink(addflow, nodes[0], nodes[2]);
      AddLink(addflow, nodes[1], nodes[3]);
      AddLink(addflow, nodes[2], nodes[4]);
      AddLink(addflow, nodes[3], nodes[2]);

      AddLink(addflow, nodes[5], nodes[6]);
      AddLink(addflow, nodes[6], nodes[7]);
      AddLink(addflow, nodes[6], nodes[8]);
    }

    private Node AddNode(AddFlow addflow, float left, float top, float width, float height)
    {
      Node node = new Node(left, top, width, height, null, addflow);
      addflow.AddNode(node);
      return node;
    }

    private Link AddLink(AddFlow addflow, Node org, Node dst)
    {
      Link link = new Link(org, dst, null, addflow);
      addflow.AddLink(link);
      return link;
    }

    /// <summary>
    /// Only links whose origin is movedNode are followed, so motion flows from origin to
    /// destination and never back. Selected destinations are skipped because each selected node
    /// starts its own propagation. The flag is set before recursing, so this depth-first walk
    /// cannot revisit a node.
    /// </summary>
    private void MoveNodesLinkedViaRigidLinks(Node movedNode, double dx, double dy)
    {
      foreach (Link link in movedNode.Links)
      {
        if (GetIsRigid(link))
        {
          if (link.Org == movedNode)
          {
            Node node = link.Dst;
            if (!node.IsSelected && !GetIsVisited(node))
            {
              SetIsVisited(node, true);
              Point pt = node.Location;
              // Node.Location throws on a negative coordinate, so a node pushed past the left or
              // top edge stops there, as the dragged node does.
              node.Location = new Point(Math.Max(0, pt.X + dx), Math.Max(0, pt.Y + dy));
              MoveNodesLinkedViaRigidLinks(node, dx, dy);
            }
          }
        }
      }
    }
  }
}

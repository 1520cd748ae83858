/*
 * Makes dragging a node also drag every unselected node that can be reached from it by following
 * links outward, link after link. IsRigid marks a link as rigid and defaults to true, so every
 * link counts unless SetIsRigid(link, false) is called. IsVisited marks nodes already shifted
 * during one layout event. On mouse down, the first selected node's location is stored in ptPrior.
 * Each SelectedNodesLayouting event during a move takes that node's offset from ptPrior, updates
 * ptPrior, clears all visited flags and passes the offset to MoveNodesLinkedViaRigidLinks for each
 * selected node.
 */
namespace DemoFlow
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Linq;
    using Norritia.Silverlight.Flow;
    using System.Windows.Input;

public partial class PageRigidLinks : UserControl
    {
static private readonly DependencyProperty IsRigidProperty =
            DependencyProperty.RegisterAttached("IsRigid", typeof(bool), typeof(PageTreeLayout), new PropertyMetadata(true));

        static private readonly DependencyProperty IsVisitedProperty =
            DependencyProperty.RegisterAttached("IsVisited", typeof(bool), typeof(PageTreeLayout), new PropertyMetadata(false));

/// <summary>
/// Location of the first selected node at the last mouse down or layout event; the next event
/// measures its offset from here.
/// </summary>
Point ptPrior;

public PageRigidLinks()
        {
            this.InitializeComponent();

            CreateDiagram();

            addflow.MouseLeftButtonDown += addflow_MouseLeftButtonDown;

            KeyDown += PageRigidLinks_KeyDown;
        }

static public bool GetIsRigid(DependencyObject link)
        {
return link == null ? false : (bool)link.GetValue(IsRigidProperty);
        }

static public void SetIsRigid(DependencyObject link, bool value)
        {
if (link != null)
link.SetValue(IsRigidProperty, value);
        }

static public bool GetIsVisited(DependencyObject node)
        {
return node == null ? false : (bool)node.GetValue(IsVisitedProperty);
        }

static public void SetIsVisited(DependencyObject node, bool value)
        {
if (node != null)
{
node.SetValue(IsVisitedProperty, value);
}
        }

void PageRigidLinks_KeyDown(object sender, KeyEventArgs e)
        {
if (e.Key == Key.Delete)
addflow.Delete();
        }

private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            addflow.Clear();
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            addflow.Delete();
        }
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            addflow.SelectAll();
        }
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            addflow.TaskManager.Undo();
        }
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            addflow.TaskManager.Redo();
        }

        private void comboBoxMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (comboBoxMode != null)
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
            {
                addflow.BirdView.Show(900, 25);
            }
            else
            {
                addflow.BirdView.Hide();
            }
        }

private void addflow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Node[] nodes = addflow.SelectedItems.OfType<Node>().ToArray();
if (nodes.Count() > 0)
{
Node nodeSelected = nodes[0];
ptPrior = nodeSelected.Location;
}
        }

private void addflow_SelectedNodesLayouting(object sender, SelectedNodesLayoutingEventArgs e)
        {
if (addflow.IsMovingNode)
{
double dx = 0.0;
double dy = 0.0;

// The flags are cleared at the start of every event, so each node moves at most once per event yet
// can move again in the next one.
Node[] nodes = addflow.Children.OfType<Node>().ToArray();
foreach (Node node in nodes)
SetIsVisited(node, false);

Node[] nodesSelected = addflow.SelectedItems.OfType<Node>().ToArray();
if (nodesSelected.Count() > 0)
{
Node nodeSelected = nodesSelected[0];
// For example, with ptPrior at (200, 50) and the node now at (210, 45), dx is 10 and dy is -5.
dx = nodeSelected.Location.X - ptPrior.X;
dy = nodeSelected.Location.Y - ptPrior.Y;
ptPrior = nodeSelected.Location;
}

// With no selected node, dx and dy stay 0 and this loop has nothing to visit.
foreach (Node nodeSelected in nodesSelected)
MoveNodesLinkedViaRigidLinks(nodeSelected, dx, dy);
}
        }

private void CreateDiagram()
        {
addflow.AddNode(200, 50, 50, 50);
addflow.AddNode(100, 150, 50, 50);
addflow.AddNode(300, 150, 50, 50);
addflow.AddNode(100, 250, 50, 50);
addflow.AddNode(300, 250, 50, 50);

addflow.AddNode(500, 50, 50, 50);
addflow.AddNode(500, 150, 50, 50);
addflow.AddNode(400, 250, 50, 50);
addflow.AddNode(600, 250, 50, 50);

// The indices below assume Children lists the nodes in the order they were added.
Node[] nodes = addflow.Children.OfType<Node>().ToArray();
addflow.AddLink(nodes[0], nodes[1]);
addflow.AddLink(nodes[0], nodes[2]);
addflow.AddLink(nodes[1], nodes[3]);
addflow.AddLink(nodes[2], nodes[4]);
addflow.AddLink(nodes[3], nodes[2]);

addflow.AddLink(nodes[5], nodes[6]);
addflow.AddLink(nodes[6], nodes[7]);
addflow.AddLink(nodes[6], nodes[8]);
        }

private void MoveNodesLinkedViaRigidLinks(Node selnode, double dx, double dy)
        {
foreach (Link link in selnode.Links)
{
// Only links leaving selnode are followed, so dragging nodes[6] moves nodes[7] and nodes[8] but
// not nodes[5].
if (GetIsRigid(link) && link.Org == selnode)
{
Node node = link.Dst;
// Selected nodes are skipped. The visited check stops a node from shifting twice: nodes[2] can be
// reached from nodes[0] both directly and through nodes[1] and nodes[3].
if (node.IsSelected == false && GetIsVisited(node) == false)
{
SetIsVisited(node, true);

Point pt = node.Location;
node.Location = new Point(pt.X + dx, pt.Y + dy);

MoveNodesLinkedViaRigidLinks(node, dx, dy);
}
}
}
        }
    }
}

/*
 * Builds a directed sample graph of fifteen nodes and eighteen links. Each search command
 * highlights in red the links that Connect flags as part of a spanning tree or shortest-path tree
 * rooted at a selected node. As on the other query pages, each command resets the colors, wraps
 * its Connect calls between Begin and End over the current nodes and links, and then reads a flag
 * for each link. The two search commands are enabled only while a node is selected.
 * Double-clicking a selected link opens CostDlg to edit the cost Connect holds for that link,
 * which is then shown as the link's text.
 */
namespace DemoFlow
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Norritia.AlgoFlow;
    using Norritia.WPF.Flow;

    /// <summary>
    /// Page Path
    /// </summary>
    public partial class Path
    {
        /// <summary>
        /// Brushes used to color the parts
        /// </summary>
        private Brush[] aBrush = new Brush[] { Brushes.Yellow, Brushes.LightSkyBlue, Brushes.Coral, Brushes.GreenYellow, Brushes.Khaki, Brushes.Navy, Brushes.Gold };

        /// <summary>
        /// Constructor
        /// </summary>
        public Path()
        {
            // InitializeComponent must run first because ValidateSomeButtons reads addflow and
            // sets the two search buttons defined in the XAML.
            this.InitializeComponent();
            this.ValidateSomeButtons();

            // Apply template
            this.addflow.ApplyTemplate();

            // Create the diagram
            this.CreateDiagram(addflow);
        }

        /// <summary>
        /// Create the diagram
        /// </summary>
        /// <param name="addflow">ADDFlow component</param>
        private void CreateDiagram(AddFlow addflow)
        {
            // Nodes are 24 by 24 and unlabelled. The links below form two groups with no link
            // between them, nodes 0 to 10 and nodes 11 to 14, so a tree rooted in one group cannot
            // reach the other.
            AddNode(addflow, 24, 84, 24, 24);
            AddNode(addflow, 96, 12, 24, 24);
            AddNode(addflow, 96, 84, 24, 24);
            AddNode(addflow, 96, 156, 24, 24);

            AddNode(addflow, 168, 84, 24, 24);

            AddNode(addflow, 240, 36, 24, 24);
            AddNode(addflow, 240, 132, 24, 24);

            AddNode(addflow, 312, 84, 24, 24);

            AddNode(addflow, 384, 36, 24, 24);
            AddNode(addflow, 384, 132, 24, 24);

            AddNode(addflow, 456, 84, 24, 24);

            AddNode(addflow, 96, 228, 24, 24);
            AddNode(addflow, 192, 228, 24, 24);
            AddNode(addflow, 192, 300, 24, 24);
            AddNode(addflow, 264, 300, 24, 24);

            // The links below refer to nodes by index into this array, which follows the order in
            // which Items lists them and is expected to match the AddNode calls above.
            Node[] n = addflow.Items.OfType<Node>().ToArray();

            DropShadowEffect effect = new DropShadowEffect();
            effect.Color = Colors.Navy;
            effect.Direction = 45.0;
            foreach (Node c in n)
            {
                c.Visual.Effect = effect;
            }

            AddLink(addflow, n[1], n[0]);
            AddLink(addflow, n[2], n[0]);
            AddLink(addflow, n[0], n[3]);
            AddLink(addflow, n[4], n[1]);
            AddLink(addflow, n[4], n[2]);
            AddLink(addflow, n[3], n[4]);
            AddLink(addflow, n[4], n[5]);
            AddLink(addflow, n[4], n[6]);
            AddLink(addflow, n[5], n[7]);
            AddLink(addflow, n[6], n[7]);
            AddLink(addflow, n[7], n[8]);
            AddLink(addflow, n[7], n[9]);
            AddLink(addflow, n[10], n[8]);
            AddLink(addflow, n[9], n[10]);
            AddLink(addflow, n[11], n[12]);
            AddLink(addflow, n[11], n[13]);
            AddLink(addflow, n[13], n[12]);
            AddLink(addflow, n[14], n[13]);
        }

        /// <summary>
        /// Add a node
        /// </summary>
        /// <param name="addflow">ADDFlow component</param>
        /// <param name="left">left position</param>
        /// <param name="top">top position</param>
        /// <param name="width">width</param>
        ///  <param name="height">height</param>
        /// <returns>Node</returns>
        private Node AddNode(AddFlow addflow, float left, float top, float width, float height)
        {
            // No text is passed, so the node shows no label.
            Node node = new Node(left, top, width, height, null, addflow);
            addflow.AddNode(node); // Add the node to the control
            return node;
        }

        /// <summary>
        /// Add a link
        /// </summary>
        /// <param name="addflow">ADDFlow component</param>
        /// <param name="org">Origin Node</param>
        /// <param name="dst">Destination Node</param>
        /// <returns>Link</returns>
        private Link AddLink(AddFlow addflow, Node org, Node dst)
        {
            Link link = new Link(org, dst, null, addflow);
            addflow.AddLink(link); // Add the link to the control
            return link;
        }

        /// <summary>
        /// Selection changed event
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event arguments</param>
        private void addflow_SelectionChanged(object sender, Norritia.WPF.Flow.SelectionChangedEventArgs e)
        {
            this.ValidateSomeButtons();
        }

        /// <summary>
        /// Find Spanning Tree
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="args">event arguments</param>
        private void CommandFindSpanningTreeOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();
            Connect.Begin(nodes, links);
            IEnumerable<Node> selectedNodes = this.addflow.SelectedItems.OfType<Node>();
            // With several selected nodes, each search runs in turn and red strokes accumulate,
            // because ResetColors runs only once before the loop; a link flagged for any root
            // stays red.
            foreach (Node selectedNode in selectedNodes)
            {
                Connect.FindSpanningTree(nodes, selectedNode);
                foreach (Link lnk in links)
                {
                    // Every link is checked after each search, not only those touching the root,
                    // because the flag is read from Connect for the whole graph.
                    if( Connect.GetIsInSpanningTree(lnk))
                    {
                        lnk.Stroke = Brushes.Red;
                    }
                }
            }

            Connect.End(nodes, links);
        }

        /// <summary>
        /// Finds the shortest path
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="args">event arguments</param>
        private void CommandFindShortestPathOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();
            Connect.Begin(nodes, links);
            IEnumerable<Node> selectedNodes = this.addflow.SelectedItems.OfType<Node>();
            foreach (Node selectedNode in selectedNodes)
            {
                // Uses the same per-root loop as the spanning tree, but marked links are read back
                // through GetIsInPathTree instead of the spanning-tree flag.
                Connect.FindShortestPath(nodes, selectedNode);
                foreach (Link lnk in links)
                {
                    if (Connect.GetIsInPathTree(lnk))
                    {
                        lnk.Stroke = Brushes.Red;
                    }
                }
            }

            Connect.End(nodes, links);
        }

        /// <summary>
        /// Reset
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="args">event arguments</param>
        private void CommandResetOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
        }

        /// <summary>
        /// Resets the colors
        /// </summary>
        private void ResetColors()
        {
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();

            // Nodes return to the NodeModel fill with a midnight-blue stroke, and links to the
            // same stroke, clearing all red from earlier searches.
            foreach (Node nd in nodes)
            {
                nd.Stroke = Brushes.MidnightBlue;
                nd.Fill = this.addflow.NodeModel.Fill;
            }

            foreach (Link lnk in links)
            {
                lnk.Stroke = Brushes.MidnightBlue;
            }
        }

        /// <summary>
        /// Valida some buttons
        /// </summary>
        private void ValidateSomeButtons()
        {
            // Both search commands need a root, so they are enabled only when at least one
            // selected item is a Node.
            bool bEnabled = this.addflow.SelectedItems.OfType<Node>().Count() > 0;
            this.CommandFindSpanningTree.IsEnabled = bEnabled;
            this.CommandFindShortestPath.IsEnabled = bEnabled;
        }

        /// <summary>
        /// Mouse Left Button Down
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event arguments</param>
        private void addflow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click acts, and only when the first selected item is a Link; if a node
            // is first in the selection, the handler does nothing.
            if (e.ClickCount == 2)
            {
                if (this.addflow.SelectedItems.Count > 0)
                {
                    Link link = this.addflow.SelectedItems[0] as Link;
                    if (link != null)
                    {
                        // The current cost seeds the dialog's text box. CostDlg sets DialogResult
                        // to true only after its text parses as an int, so a cancelled or closed
                        // dialog leaves the cost unchanged.
                        int cost = Connect.GetCost(link);
                        CostDlg dlg = new CostDlg(cost);
                        if ((dlg.ShowDialog() == true) && dlg.DialogResult.HasValue)
                        {
                            cost = dlg.Cost;
                            Connect.SetCost(link, cost);
                            // The new cost is also written as the link's text so it shows on the
                            // diagram; for example, entering 5 stores 5 through SetCost and labels
                            // the link "5".
                            link.Text = cost.ToString();
                        }
                    }
                }
            }
        }
    }
}

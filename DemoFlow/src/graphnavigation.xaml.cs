namespace DemoFlow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Norritia.WPF.Flow;

    /// <summary>
    /// Change the colors of the items connected to some selected node
    /// </summary>
    public partial class GraphNavigation : Page
    {
        /// <summary>
        /// Brush for the nodes
        /// </summary>
        private Brush fillBrush;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public GraphNavigation()
        {
            this.InitializeComponent();

            // Runs before any item exists, so every command button that needs a selection starts
            // disabled.
            this.ValidateSomeButtons();

            // We create a brush from a string.
            string s = "<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' "
                + "StartPoint='0,0' EndPoint='1,1'><LinearGradientBrush.GradientStops><GradientStop Color='White' "
                + "Offset='0' /><GradientStop Color='Red' Offset='1' /></LinearGradientBrush.GradientStops></LinearGradientBrush>";
            // The brush is parsed once and the same instance is shared by every highlighted node,
            // so all highlights look alike and no per-click parsing is needed.
            this.fillBrush = (Brush)System.Windows.Markup.XamlReader.Load(System.Xml.XmlReader.Create(new System.IO.StringReader(s)));

            // The template is applied here, before the diagram is built in the constructor, so
            // that item visuals exist when the nodes are added and can take the shadow effect
            // below.
            this.addflow.ApplyTemplate();   // Only to have the ControlTemplates and resources loaded
            this.CreateDiagram(this.addflow);
        }

        /// <summary>
        /// Create the diagram.
        /// </summary>
        /// <param name="addflow">Control 'addflow'</param>
        private void CreateDiagram(AddFlow addflow)
        {
            // Nodes
            addflow.AddNode(new Node(120, 120, 40, 40, "0", addflow));
            // The position of each node in Items gives its index in the nodes array, so the link
            // list below depends on this order; inserting or removing a node here shifts every
            // index after it.
            addflow.AddNode(new Node(20,  80, 40, 40, "1", addflow));
            addflow.AddNode(new Node(100, 20, 40, 40, "2", addflow));
            addflow.AddNode(new Node(200, 40, 40, 40, "3", addflow));
            addflow.AddNode(new Node(40, 160, 40, 40, "4", addflow));
            addflow.AddNode(new Node(40,  20, 40, 40, "5", addflow));
            addflow.AddNode(new Node(80, 300, 40, 40, "6", addflow));
            addflow.AddNode(new Node(160, 260, 40, 40, "7", addflow));
            addflow.AddNode(new Node(220, 360, 40, 40, "8", addflow));
            addflow.AddNode(new Node(300, 160, 40, 40, "9", addflow));
            addflow.AddNode(new Node(280,  60, 40, 40, "10", addflow));
            addflow.AddNode(new Node(360,  20, 40, 40, "11", addflow));
            addflow.AddNode(new Node(380, 140, 40, 40, "12", addflow));
            addflow.AddNode(new Node(300, 300, 40, 40, "13", addflow));
            addflow.AddNode(new Node(430,  40, 40, 40, "14", addflow));

            // The nodes
            Node[] nodes = addflow.Items.OfType<Node>().ToArray();

            // DropShadow is also an Effect. It can be assigned as well, and give a nice effect.
            DropShadowEffect e = new DropShadowEffect();
            e.Color = Colors.Navy;
            e.Direction = 45;
            // A single effect instance is shared by all nodes, so changing its colour or direction
            // later changes the shadow of every node at once.
            foreach (Node n in nodes)
            {
                // Visual can be null if the node has not been given a visual yet; such nodes are
                // simply left without a shadow.
                if (n.Visual != null)
                {
                    n.Visual.Effect = e;
                }
            }

            // Links
            this.AddLink(addflow, nodes[0], nodes[1]);
            // Indexes refer to the creation order above, from 0 to 14; an index of 15 or more
            // would throw IndexOutOfRangeException.
            this.AddLink(addflow, nodes[0], nodes[2]);
            this.AddLink(addflow, nodes[0], nodes[5]);
            this.AddLink(addflow, nodes[0], nodes[13]);
            this.AddLink(addflow, nodes[1], nodes[4]);
            this.AddLink(addflow, nodes[2], nodes[3]);
            // Together with the links from 0 to 2 and from 2 to 3, this closes a cycle 0, 2, 3, 0,
            // so node 0 has both incoming and outgoing links.
            this.AddLink(addflow, nodes[3], nodes[0]);
            this.AddLink(addflow, nodes[6], nodes[0]);
            this.AddLink(addflow, nodes[4], nodes[6]);
            this.AddLink(addflow, nodes[7], nodes[0]);
            this.AddLink(addflow, nodes[7], nodes[13]);
            this.AddLink(addflow, nodes[8], nodes[7]);
            // Nodes 9 to 12 and 14 form a group with no link to nodes 0 to 8 or 13, so selecting a
            // node in one group never highlights anything in the other.
            this.AddLink(addflow, nodes[9], nodes[10]);
            this.AddLink(addflow, nodes[9], nodes[12]);
            this.AddLink(addflow, nodes[10], nodes[11]);
            this.AddLink(addflow, nodes[11], nodes[12]);
            this.AddLink(addflow, nodes[11], nodes[9]);
            this.AddLink(addflow, nodes[11], nodes[14]);
            this.AddLink(addflow, nodes[13], nodes[8]);
        }

        /// <summary>
        /// Add a link.
        /// </summary>
        /// <param name="addflow">Control 'addflow'</param>
        /// <param name="org">Origin node</param>
        /// <param name="dst">Destination node</param>
        /// <returns>The link</returns>
        private Link AddLink(AddFlow addflow, Node org, Node dst)
        {
            Link link = new Link(org, dst, null, addflow);
            addflow.AddLink(link);
            return link;
        }

        /// <summary>
        /// Executes the selection changed event of addflow.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void addflow_SelectionChanged(object sender, Norritia.WPF.Flow.SelectionChangedEventArgs e)
        {
            // Called on every selection change so that button states always follow the current
            // selection.
            this.ValidateSomeButtons();
        }

        /// <summary>
        /// Executes the Click event of the CommandInOutNodes Button.
        /// Set the Stroke property of the nodes connected to some selected node: incoming and outgoing links.
        /// Set the Fill property of the nodes connected to some selected node: incoming and outgoing links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandInOutNodesOnClick(object sender, RoutedEventArgs args)
        {
            // Every command first restores the default colours, so a highlight never adds to the
            // result of an earlier click.
            this.ResetColors();
            IEnumerable<Node> nodes = addflow.SelectedItems.OfType<Node>();

            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    // The node at the other end of the link is taken whatever the link direction.
                    // For a link whose origin and destination are both the node, Dst is the node
                    // itself, so the selected node gets highlighted too.
                    Node n = link.Org == node ? link.Dst : link.Org;
                    // A node reached from several selected nodes is simply set again to the same
                    // values, so duplicates do no harm.
                    n.Stroke = Brushes.Red;
                    n.Fill = this.fillBrush;
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandOutNodes Button.
        /// Set the Stroke property of the nodes connected to some selected node: outgoing links.
        /// Set the Fill property of the nodes connected to some selected node: outgoing links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandOutNodesOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = addflow.SelectedItems.OfType<Node>();

            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    // Only links that leave the selected node count; for the link from 0 to 1,
                    // selecting 0 highlights 1, but selecting 1 highlights nothing through that
                    // link.
                    if (link.Org == node)
                    {
                        Node n = link.Dst;
                        n.Stroke = Brushes.Red;
                        n.Fill = this.fillBrush;
                    }
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandInNodes Button.
        /// Set the Stroke property of the nodes connected to some selected node: incoming links.
        /// Set the Fill property of the nodes connected to some selected node: incoming links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandInNodesOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = addflow.SelectedItems.OfType<Node>();

            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    // Mirror of the outgoing case: only links that end at the selected node count,
                    // and their origin is highlighted.
                    if (link.Dst == node)
                    {
                        Node n = link.Org;
                        n.Stroke = Brushes.Red;
                        n.Fill = this.fillBrush;
                    }
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandInOutLinks Button.
        /// Set the Stroke property of the links connected to some selected node: incoming and outgoing links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandInOutLinksOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();

            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    // A link between two selected nodes is visited twice and just gets the same
                    // stroke twice.
                    link.Stroke = Brushes.Red;
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandOutLinks Button.
        /// Set the Stroke property of the links connected to some selected node: outgoing links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandOutLinksOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();

            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    if (link.Org == node)
                    {
                        link.Stroke = Brushes.Red;
                    }
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandInLinks Button.
        /// Set the Stroke property of the links connected to some selected node: incoming links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandInLinksOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();

            foreach (Node node in nodes)
            {
                foreach (Link link in node.Links)
                {
                    if (link.Dst == node)
                    {
                        link.Stroke = Brushes.Red;
                    }
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandAllItems Button.
        /// Set the Stroke property of all items.
        /// Set the Fill property of all items.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandAllItemsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();                
            IEnumerable<Item> items = this.addflow.Items.OfType<Item>();

            foreach (Item item in items)
            {
                item.Stroke = Brushes.Red;
                // Only nodes have a Fill; links and other items get only the stroke.
                if (item is Node)
                {
                    Node n = item as Node;
                    n.Fill = this.fillBrush;
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandAllNodes Button.
        /// Set the Fill property of all the nodes.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandAllNodesOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();

            foreach (Node node in nodes)
            {
                node.Fill = this.fillBrush;
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandAllLinks Button.
        /// Set the Stroke property of all the links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandAllLinksOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();

            foreach (Link link in links)
            {
                link.Stroke = Brushes.Red;
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandAllSelectedItems Button.
        /// Set the Stroke property of all the selected items.
        /// Set the Fill property of all selected items.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandAllSelectedItemsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            // Selected links and nodes are both handled here, so the button is enabled whenever
            // anything is selected.
            foreach (Item item in this.addflow.SelectedItems)
            {
                item.Stroke = Brushes.Red;
                if (item is Node)
                {
                    Node n = item as Node;
                    n.Fill = this.fillBrush;
                }
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandAllSelectedNodes Button.
        /// Set the Stroke property of all the selected nodes.
        /// Set the Fill property of all selected nodes.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandAllSelectedNodesOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();

            foreach (Node node in nodes)
            {
                node.Stroke = Brushes.Red;
                node.Fill = this.fillBrush;
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandAllSelectedLinks Button.
        /// Set the Stroke property of all the selected links.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandAllSelectedLinksOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Link> links = this.addflow.SelectedItems.OfType<Link>();

            foreach (Link link in links)
            {
                link.Stroke = Brushes.Red;
            }
        }
        
        /// <summary>
        /// Executes the Click event of the CommandReset Button.
        /// Reset the colors to the original values.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        private void CommandResetOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
        }
        
        /// <summary>
        /// Reset the colors to the original values.
        /// </summary>
        private void ResetColors()
        {
            // The items are copied to an array first, so the loop does not run directly over the
            // live Items collection while it changes properties.
            Item[] items = this.addflow.Items.OfType<Item>().ToArray();
            foreach (Item item in items)
            {
                item.Stroke = Brushes.MidnightBlue;
                if (item is Node)
                {
                    Node n = item as Node;
                    // The fill comes back from NodeModel, which holds the default node values,
                    // rather than from a fixed colour.
                    n.Fill = this.addflow.NodeModel.Fill;
                }
            }
        }

        /// <summary>
        /// Set Enabled properties in some buttons depending on the selected items.
        /// </summary>
        private void ValidateSomeButtons()
        {
            bool selectedItems = this.addflow.SelectedItems.Count > 0;
            // Links alone in the selection leave the six neighbour commands disabled, because
            // those commands only start from selected nodes.
            bool selectedNodes = this.addflow.SelectedItems.OfType<Node>().Count() > 0;
            this.CommandInOutNodes.IsEnabled = selectedNodes;
            this.CommandOutNodes.IsEnabled = selectedNodes;
            this.CommandInNodes.IsEnabled = selectedNodes;
            this.CommandInOutLinks.IsEnabled = selectedNodes;
            this.CommandOutLinks.IsEnabled = selectedNodes;
            this.CommandInLinks.IsEnabled = selectedNodes;
            this.CommandAllSelectedItems.IsEnabled = selectedItems;
            // This is tied to any selection, not just nodes, so the button stays enabled when only
            // links are selected and then does nothing.
            this.CommandAllSelectedNodes.IsEnabled = selectedItems;
            this.CommandAllSelectedLinks.IsEnabled = selectedItems;
        }
    }
}

/*
 * Builds a fixed sample graph of fifteen nodes and nineteen links in the AddFlow control, then
 * colors it according to connectivity queries run through the static Connect class. Each query
 * handler first calls ResetColors and then Connect.Begin with the current nodes and links. It asks
 * Connect for connected parts, biconnected parts, articulation points or the part around each
 * selected node, and paints the result. It finishes by calling Connect.End with the same two
 * collections. Selection changes recompute whether the command that needs a selected node is
 * enabled.
 */
namespace DemoFlow
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Xml;
    using Norritia.AlgoFlow;
    using Norritia.WPF.Flow;

    /// <summary>
    /// Page Connection
    /// </summary>
    public partial class Connection
    {
        /// <summary>
        /// Brush used to highlight nodes
        /// </summary>
        private Brush fillBrush;

        /// <summary>
        /// Brushes used to color the parts
        /// </summary>
        private Brush[] partBrushes = new Brush[] { Brushes.Yellow, Brushes.LightSkyBlue, Brushes.Coral, Brushes.GreenYellow, Brushes.Khaki, Brushes.Navy, Brushes.Gold };

        /// <summary>
        /// Constructor
        /// </summary>
        public Connection()
        {
            // InitializeComponent creates addflow and the command buttons from the XAML, so it
            // must run before ValidateSomeButtons and the diagram code touch them; with nothing
            // selected yet, the connected-items button starts disabled.
            this.InitializeComponent();
            this.ValidateSomeButtons();
            // The highlight brush is parsed once from inline XAML as a diagonal white-to-red
            // gradient and is reused by every handler that highlights nodes.
            this.fillBrush = (Brush)XamlReader.Load(XmlReader.Create(new StringReader(@"<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' StartPoint='0,0' EndPoint='1,1'><LinearGradientBrush.GradientStops><GradientStop Color='White' Offset='0' /><GradientStop Color='Red' Offset='1' /></LinearGradientBrush.GradientStops></LinearGradientBrush>")));

            // Apply template
            this.addflow.ApplyTemplate();

            // Create the diagram
            this.CreateDiagram(this.addflow);
        }

        /// <summary>
        /// Create the diagram
        /// </summary>
        /// <param name="addflow">ADDFlow component</param>
        private void CreateDiagram(AddFlow addflow)
        {
            addflow.AddNode(new Node(120, 120, 40, 40, "0", addflow));
            addflow.AddNode(new Node(20, 80, 40, 40, "1", addflow));
            addflow.AddNode(new Node(100, 20, 40, 40, "2", addflow));
            addflow.AddNode(new Node(200, 40, 40, 40, "3", addflow));
            addflow.AddNode(new Node(40, 160, 40, 40, "4", addflow));
            addflow.AddNode(new Node(40, 20, 40, 40, "5", addflow));
            addflow.AddNode(new Node(80, 300, 40, 40, "6", addflow));
            addflow.AddNode(new Node(160, 260, 40, 40, "7", addflow));
            addflow.AddNode(new Node(220, 400, 40, 40, "8", addflow));
            addflow.AddNode(new Node(300, 160, 40, 40, "9", addflow));
            addflow.AddNode(new Node(280, 60, 40, 40, "10", addflow));
            addflow.AddNode(new Node(360, 20, 40, 40, "11", addflow));
            addflow.AddNode(new Node(380, 140, 40, 40, "12", addflow));
            addflow.AddNode(new Node(300, 300, 40, 40, "13", addflow));
            addflow.AddNode(new Node(460, 40, 40, 40, "14", addflow));

            // The links below address nodes by position in this array, so n[i] is the node
            // labelled i only while Items lists nodes in the order they were added above.
            Node[] n = addflow.Items.OfType<Node>().ToArray();

            // One effect instance is shared by all fifteen node visuals rather than created per
            // node.
            DropShadowEffect effect = new DropShadowEffect();
            effect.Color = Colors.Navy;
            effect.Direction = 45.0;
            foreach (Node c in n)
            {
                c.Visual.Effect = effect;
            }

            // In the undirected sense the sample has two parts, nodes 0 to 8 plus 13 and nodes 9
            // to 12 plus 14. Only nodes 0 and 11 are cut points, since node 5 hangs on 0 alone and
            // node 14 on 11 alone.
            this.AddLink(addflow, n[0], n[1]);
            this.AddLink(addflow, n[0], n[2]);
            this.AddLink(addflow, n[0], n[5]);
            this.AddLink(addflow, n[0], n[13]);
            this.AddLink(addflow, n[1], n[4]);
            this.AddLink(addflow, n[2], n[3]);
            this.AddLink(addflow, n[3], n[0]);
            this.AddLink(addflow, n[6], n[0]);
            this.AddLink(addflow, n[4], n[6]);
            this.AddLink(addflow, n[7], n[0]);
            this.AddLink(addflow, n[7], n[13]);
            this.AddLink(addflow, n[8], n[7]);
            this.AddLink(addflow, n[9], n[10]);
            this.AddLink(addflow, n[9], n[12]);
            this.AddLink(addflow, n[10], n[11]);
            this.AddLink(addflow, n[11], n[12]);
            this.AddLink(addflow, n[11], n[9]);
            this.AddLink(addflow, n[11], n[14]);
            this.AddLink(addflow, n[13], n[8]);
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
            // The null third argument leaves the link without text; the link is built first and
            // then registered, so the caller gets back the same instance that was added.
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
            // Whether the connected-items command can run depends on the selection, so its enabled
            // state is recomputed on every change.
            this.ValidateSomeButtons();
        }

        /// <summary>
        /// Show connected components
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="args">event arguments</param>
        private void CommandConnectedItemsOnClick(object sender, RoutedEventArgs args)
        {
            // Clearing old highlights first means only the current query's result stays colored.
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();
            Connect.Begin(nodes, links);
            IEnumerable<Node> selectedNodes = this.addflow.SelectedItems.OfType<Node>();
            // Each selected node is handled in turn and painted on top of earlier results, so
            // selecting one node in each part highlights both parts.
            foreach (Node selectedNode in selectedNodes)
            {
                List<Node> connectedNodes = Connect.GetConnectedPart(nodes, selectedNode);
                foreach (Node nd in connectedNodes)
                {
                    nd.Fill = this.fillBrush;
                    nd.Stroke = Brushes.Red;
                }
            }

            Connect.End(nodes, links);
        }

        /// <summary>
        /// Show connected components
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="args">event arguments</param>
        private void CommandShowConnectedPartsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();
            Connect.Begin(nodes, links);

            // Parts are separated once for the whole graph before the single-argument
            // GetConnectedPart reads each node's part index below.
            Connect.SeparateConnectedParts(nodes);

            foreach (Node nd in nodes)
            {
                int part = Connect.GetConnectedPart(nd);

                // Part indices 0 to 6 pick a brush from partBrushes; an index of 7 or higher falls
                // back to silver, so every part past the seventh shares one color.
                nd.Fill = part < this.partBrushes.Length ? this.partBrushes[part] : Brushes.Silver;
            }

            Connect.End(nodes, links);
        }

        /// <summary>
        /// Show articulation points
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="args">event arguments</param>
        private void CommandShowArticulationPointsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();

            Connect.Begin(nodes, links);

            // Only the returned nodes are highlighted; every other node keeps the default fill set
            // by ResetColors.
            List<Node> articulationPoints = Connect.GetArticulationPoints(nodes);

            foreach (Node nd in articulationPoints)
            {
                nd.Fill = this.fillBrush;
                nd.Stroke = Brushes.Red;
            }

            Connect.End(nodes, links);
        }

        /// <summary>
        /// Show biconnected parts
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="args">event arguments</param>
        private void CommandShowBiconnectedPartsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();
            Connect.Begin(nodes, links);

            // Same pattern as connected parts, except that each node's index is read from
            // GetBiconnectedPart after SeparateBiconnectedParts has run.
            Connect.SeparateBiconnectedParts(nodes);

            foreach (Node nd in nodes)
            {
                int part = Connect.GetBiconnectedPart(nd);

                nd.Fill = part < this.partBrushes.Length ? this.partBrushes[part] : Brushes.Silver;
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

            // Nodes go back to the fill of the control's NodeModel with a midnight-blue stroke,
            // and links get the same stroke, undoing whatever any query handler painted.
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
            // The button is enabled only when at least one selected item is a Node; a selection
            // holding only links leaves it disabled.
            bool bEnabled = this.addflow.SelectedItems.OfType<Node>().Count() > 0;
            this.CommandConnectedItems.IsEnabled = bEnabled;
        }
    }
}

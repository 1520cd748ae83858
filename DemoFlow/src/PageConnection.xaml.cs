/*
 * Builds a demo graph in the flow control and colours its nodes and links to show what the Connect
 * helper computes: the nodes linked to each selected node, connected parts, articulation points
 * and biconnected parts. Each command handler first calls ResetColors to return every node and
 * link to the default look, then runs a Connect call over all Node children and recolours node
 * outlines through EmphasizeNode. The constructor builds the diagram before calling
 * ValidateSomeButtons, and the flow's selection event calls it again, so the "connected items"
 * command is enabled only while a node is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Norritia.Silverlight.Flow;
using System.Windows.Controls.Primitives;
using Norritia.AlgoFlow;

namespace DemoFlow
{
    public partial class PageConnection : UserControl
    {
        /// <summary>
        /// Palette indexed by part number in the two "parts" commands; with seven entries, parts 0
        /// to 6 get a colour of their own and every later part shares gray.
        /// </summary>
        Color[] partColors = 
        {
            Colors.Red, Colors.Orange, Colors.LightGray, Colors.Green, Colors.Brown, Colors.Purple, Colors.Yellow
        };

        public PageConnection()
        {
            InitializeComponent();
            CreateDiagram();
            // Runs after CreateDiagram so the command button's enabled state matches the selection
            // the new diagram starts with.
            ValidateSomeButtons();

            this.KeyDown += new KeyEventHandler(PageConnection_KeyDown);
        }

        void PageConnection_KeyDown(object sender, KeyEventArgs e)
        {
            // on a touch le bouton Delete
            if (e.Key == Key.Delete) addflow.Delete();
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
            if (comboBoxMode != null) // combobox is not initialized yet
            {
                // The combo box items must be listed in the same order as the MouseSelection
                // values, because the selected index is cast straight to that enum.
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }

        private void checkBirdView_Click(object sender, RoutedEventArgs e)
        {
            if (checkBirdView.IsChecked.Value)
                addflow.BirdView.Show(900, 25);
            else
                addflow.BirdView.Hide();
        }
            
        /// <summary>
        /// Works per selected node: for each one, Connect.GetConnectedPart receives every node in
        /// the diagram plus the selected node, and each node it returns is outlined in red. With
        /// several selected nodes the results are combined, and a node found from two of them is
        /// simply painted twice.
        /// </summary>
        private void CommandConnectedItemsOnClick(object sender, RoutedEventArgs args)
        {            
            this.ResetColors();

            // The node list is gathered once and reused as the search space for every selected
            // node.
            IEnumerable<Node> eNodes = addflow.Children.OfType<Node>();
            IEnumerable<Node> eSelectedNodes = addflow.SelectedItems.OfType<Node>();

            foreach (Node node in eSelectedNodes)
            {
                var connectedNodes = Connect.GetConnectedPart(eNodes, node);
                foreach (Node connectedNode in connectedNodes) {                   
                    EmphasizeNode(connectedNode, new SolidColorBrush(Colors.Red), 2);
                }
            }
        }
        private void CommandShowConnectedPartsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();

            IEnumerable<Node> eNodes = addflow.Children.OfType<Node>();
        
            // The loop below reads each node's part number only after SeparateConnectedParts has
            // run over the same node sequence.
            Connect.SeparateConnectedParts(eNodes);
            foreach (Node node in eNodes)
            {
                int numberPart = Connect.GetConnectedPart(node);
                // For example, part 2 gets LightGray from the palette, and part 9 is past its end
                // and gets Gray.
                EmphasizeNode(node, numberPart < partColors.Length ? new SolidColorBrush(partColors[numberPart]) : new SolidColorBrush(Colors.Gray), 2);
            }
        }
        /// <summary>
        /// Only the nodes returned as articulation points are outlined in red; all others keep the
        /// black, zero-width outline that ResetColors just set.
        /// </summary>
        private void CommandShowArticulationPointsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();

            IEnumerable<Node> eNodes = addflow.Children.OfType<Node>();

            var articulationPoints = Connect.GetArticulationPoints(eNodes);
            foreach (Node articulationPoint in articulationPoints)
            {
                EmphasizeNode(articulationPoint, new SolidColorBrush(Colors.Red), 2);
            }
        }
        private void CommandShowBiconnectedPartsOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();

            IEnumerable<Node> eNodes = addflow.Children.OfType<Node>();

            // As with connected parts, the per-node lookup comes after SeparateBiconnectedParts
            // has processed all nodes.
            Connect.SeparateBiconnectedParts(eNodes);
            foreach (Node node in eNodes)
            {
                int biconnectedPart = Connect.GetBiconnectedPart(node);
                // Uses the same palette rule as connected parts: indexes 0 to 6 map to partColors,
                // and higher ones fall back to gray.
                EmphasizeNode(node, biconnectedPart < partColors.Length ? new SolidColorBrush(partColors[biconnectedPart]) : new SolidColorBrush(Colors.Gray), 2);
            }
        }
        private void CommandResetOnClick(object sender, RoutedEventArgs args)
        {
            this.ResetColors();
        }

        /// <summary>
        /// Restores the default look before each command: node outlines go black with zero
        /// thickness, so they are effectively hidden, and links turn blue.
        /// </summary>
        private void ResetColors()
        {
            IEnumerable<Node> eNodes = addflow.Children.OfType<Node>();
            foreach (Node node in eNodes)
            {
                EmphasizeNode(node, new SolidColorBrush(Colors.Black), 0);
            }

            IEnumerable<Link> eLinks = addflow.Children.OfType<Link>();
            foreach (Link link in eLinks)
            {
                EmphasizeLink(link, new SolidColorBrush(Colors.Blue));
            }
        }
        /// <summary>
        /// Only nodes whose content is a Shape can be recoloured; nodes with any other content are
        /// left unchanged.
        /// </summary>
        private void EmphasizeNode(Node node, Brush brush, double strokeThickness)
        {
            if (node.Content is Shape)
            {
                Shape s = node.Content as Shape;
                s.Stroke = brush;
                s.StrokeThickness = strokeThickness;
            }
        }
        private void EmphasizeLink(Link link, Brush brush)
        {
            link.Stroke = brush;
        }

        private void addflow_SelectionChanged(object sender, Norritia.Silverlight.Flow.SelectionChangedEventArgs e)
        {
            this.ValidateSomeButtons();
        }

        private void ValidateSomeButtons()
        {
            // Counts only Node items, so a selection made up only of links still leaves the
            // command disabled.
            bool showButtons = addflow.SelectedItems.OfType<Node>().Count() > 0;            
            this.CommandConnectedItems.IsEnabled = showButtons;
        }

        private void CreateDiagram()
        {
            // The markup describes an ellipse filled with a diagonal gradient from white to light
            // blue, and it is assigned before any node is added.
            addflow.XamlNodeContent =
                "<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' >" +
                "<Ellipse.Fill>" +
                    "<LinearGradientBrush StartPoint='0,0' EndPoint='1,1'>" +
                        "<LinearGradientBrush.GradientStops>" +
                            "<GradientStop Color='White' Offset='0' />" +
                            "<GradientStop Color='LightBlue' Offset='1' />" +
                        "</LinearGradientBrush.GradientStops>" +
                    "</LinearGradientBrush>" +
                "</Ellipse.Fill>" +
                "</Ellipse>";

            // Fifteen nodes are added, each 40 by 40, with texts "0" to "14" that match their
            // positions in the array built below.
            addflow.AddNode(120, 120, 40, 40, "0");
            addflow.AddNode(20, 80, 40, 40, "1");
            addflow.AddNode(100, 20, 40, 40, "2");
            addflow.AddNode(200, 40, 40, 40, "3");
            addflow.AddNode(40, 160, 40, 40, "4");
            addflow.AddNode(40, 20, 40, 40, "5");
            addflow.AddNode(80, 300, 40, 40, "6");
            addflow.AddNode(160, 260, 40, 40, "7");
            addflow.AddNode(220, 400, 40, 40, "8");
            addflow.AddNode(300, 160, 40, 40, "9");
            addflow.AddNode(280, 60, 40, 40, "10");
            addflow.AddNode(360, 20, 40, 40, "11");
            addflow.AddNode(380, 140, 40, 40, "12");
            addflow.AddNode(300, 300, 40, 40, "13");
            addflow.AddNode(430, 40, 40, 40, "14");

            // The indexes used below assume that Children lists the nodes in the order they were
            // added.
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();

            // These links join nodes 0 to 8 and 13 into one group and nodes 9 to 12 and 14 into
            // another, with no link between the groups. Node 5 hangs only from node 0 and node 14
            // only from node 11, which gives the articulation and biconnected commands something
            // to show.
            addflow.AddLink(nodes[0], nodes[1]);
            addflow.AddLink(nodes[0], nodes[2]);
            addflow.AddLink(nodes[0], nodes[5]);
            addflow.AddLink(nodes[0], nodes[13]);
            addflow.AddLink(nodes[1], nodes[4]);
            addflow.AddLink(nodes[2], nodes[3]);
            addflow.AddLink(nodes[3], nodes[0]);
            addflow.AddLink(nodes[6], nodes[0]);
            addflow.AddLink(nodes[4], nodes[6]);
            addflow.AddLink(nodes[7], nodes[0]);
            addflow.AddLink(nodes[7], nodes[13]);
            addflow.AddLink(nodes[8], nodes[7]);
            addflow.AddLink(nodes[9], nodes[10]);
            addflow.AddLink(nodes[9], nodes[12]);
            addflow.AddLink(nodes[10], nodes[11]);
            addflow.AddLink(nodes[11], nodes[12]);
            addflow.AddLink(nodes[11], nodes[9]);
            addflow.AddLink(nodes[11], nodes[14]);
            addflow.AddLink(nodes[13], nodes[8]);
        }
    }
}

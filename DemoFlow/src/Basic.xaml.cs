/*
 * Builds a fixed directed graph of 15 nodes and 19 links, then lets buttons highlight parts of it
 * with a red stroke and a white-to-red gradient fill. Every highlight handler first calls
 * ResetColors, so only the latest command's result is visible, and then paints items chosen from
 * either the whole diagram or the current selection. The gradient lives in the shared fillBrush
 * field, which must be built in the constructor before any handler runs. ValidateSomeButtons runs
 * once at construction and again on each selection change, enabling only the commands that the
 * current selection can serve.
 */
using Norritia.WPF.Flow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Annotations;
using System.Xml;
using System.IO;
using System.Windows.Markup;

namespace DemoFlow
{
    public partial class Basic : Page
    {
        /// <summary>
        /// Gradient fill shared by all highlight handlers: white at the top-left corner to red at
        /// the bottom-right. It is parsed from XAML, and the as-cast leaves it null if the parsed
        /// object is not a Brush.
        /// </summary>
        Brush fillBrush;
        
        public Basic()
        {
            this.InitializeComponent();
            // Sets the starting enabled state of the selection-dependent buttons before the user
            // can click any of them.
            ValidateSomeButtons();
            fillBrush = XamlReader.Load(XmlReader.Create(new StringReader(
                @"<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' StartPoint='0,0' EndPoint='1,1'><LinearGradientBrush.GradientStops><GradientStop Color='White' Offset='0' /><GradientStop Color='Red' Offset='1' /></LinearGradientBrush.GradientStops></LinearGradientBrush>")
                                                                          )) as System.Windows.Media.Brush; 
            // The template is applied before CreateDiagram so that the item visuals exist when the
            // nodes are added and can take the shadow effect below.
            this.addflow.ApplyTemplate();
            this.CreateDiagram();
        }
        
        void CreateDiagram()
        {
            // The last argument is the node's text, which matches its position in the nodes array
            // built below.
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
            addflow.AddNode(460, 40, 40, 40, "14");
            // Indexes below assume Items holds the nodes in the order they were added, so
            // nodes[i] is the node with text i.
            var nodes = this.addflow.Items.OfType<Node>().ToArray();
            // One effect instance is shared by every node rather than created per node.
            var shadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
            shadowEffect.Color = System.Windows.Media.Colors.Navy;
            shadowEffect.Direction = 45;
            // Node.Visual is read here, which is why ApplyTemplate runs before CreateDiagram.
            foreach (var node in nodes) node.Visual.Effect = shadowEffect;
            // Each link runs from its first argument (Org) to its second (Dst). The links form two
            // groups with no link between them: nodes 0 to 8 plus 13, and nodes 9 to 12 plus 14.
            // Node 0 has outgoing links to 1, 2, 5 and 13 and incoming links from 3, 6 and 7.
            addflow.AddLink(nodes[0], nodes[1]); addflow.AddLink(nodes[0], nodes[2]); addflow.AddLink(nodes[0], nodes[5]); addflow.AddLink(nodes[0], nodes[13]); 
            addflow.AddLink(nodes[1], nodes[4]); addflow.AddLink(nodes[2], nodes[3]); addflow.AddLink(nodes[3], nodes[0]); addflow.AddLink(nodes[6], nodes[0]); 
            addflow.AddLink(nodes[4], nodes[6]); addflow.AddLink(nodes[7], nodes[0]); addflow.AddLink(nodes[7], nodes[13]); addflow.AddLink(nodes[8], nodes[7]); 
            addflow.AddLink(nodes[9], nodes[10]); addflow.AddLink(nodes[9], nodes[12]); addflow.AddLink(nodes[10], nodes[11]); addflow.AddLink(nodes[11], nodes[12]); 
            addflow.AddLink(nodes[11], nodes[9]); addflow.AddLink(nodes[11], nodes[14]); addflow.AddLink(nodes[13], nodes[8]);
        }

        /// <summary>
        /// Button availability depends on what is selected, so it is recomputed on every change.
        /// </summary>
        void addflow_SelectionChanged(object sender, Norritia.WPF.Flow.SelectionChangedEventArgs e)
        {
            ValidateSomeButtons();
        }

        void CommandInOutNodesOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
                foreach (Link link in node.Links)
                {
                    // Picks whichever end is not the selected node. For a link whose Org and Dst
                    // are both this node, it yields the node itself. A neighbour shared by several
                    // selected nodes is simply painted more than once.
                    Node node2 = link.Org == node ? link.Dst : link.Org;
                    node2.Stroke = System.Windows.Media.Brushes.Red; node2.Fill = fillBrush;
                }
        }

        void CommandOutNodesOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
                foreach (Link link in node.Links)
                    if (link.Org == node)
                    {
                        Node node2 = link.Dst;
                        node2.Stroke = System.Windows.Media.Brushes.Red; node2.Fill = fillBrush;
                    }
        }

        void CommandInNodesOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
                foreach (Link link in node.Links)
                    if (link.Dst == node)
                    {
                        Node node2 = link.Org;
                        node2.Stroke = System.Windows.Media.Brushes.Red; node2.Fill = fillBrush;
                    }
        }

        void CommandInOutLinksOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
                foreach (Link link in node.Links)
                {
                    // Colours every link touching any selected node, whichever way it points.
                    link.Stroke = System.Windows.Media.Brushes.Red;
                }
        }

        void CommandOutLinksOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
                foreach (Link link in node.Links)
                    if (link.Org == node)
                    {
                        link.Stroke = System.Windows.Media.Brushes.Red;
                    }
        }

        void CommandInLinksOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();
            foreach (Node node in nodes)
                foreach (Link link in node.Links)
                    if (link.Dst == node)
                    {
                        link.Stroke = System.Windows.Media.Brushes.Red;
                    }
        }

        void CommandAllItemsOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            // Items holds both nodes and links. All of them get the red stroke, but only nodes
            // have a Fill to set.
            IEnumerable<Item> items = this.addflow.Items.OfType<Item>();
            foreach (Item item in items)
            {
                item.Stroke = System.Windows.Media.Brushes.Red;
                if (item is Node)
                {
                    Node node = item as Node;
                    node.Fill = fillBrush;
                }
            }
        }

        void CommandAllNodesOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.Items.OfType<Node>();
            // Unlike the selected-nodes command, this sets only the fill and leaves the stroke at
            // its reset colour.
            foreach (Node node in nodes) { node.Fill = fillBrush; }
        }

        void CommandAllLinksOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Link> links = this.addflow.Items.OfType<Link>();
            foreach (Link link in links) { link.Stroke = System.Windows.Media.Brushes.Red; }
        }

        void CommandAllSelectedItemsOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            // Iterates the selection directly, so every selected element is treated as an Item.
            foreach (Item item in this.addflow.SelectedItems)
            {
                item.Stroke = System.Windows.Media.Brushes.Red;
                if (item is Node)
                {
                    Node node = item as Node;
                    node.Fill = fillBrush;
                }
            }
        }

        void CommandAllSelectedNodesOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Node> nodes = this.addflow.SelectedItems.OfType<Node>();
            // Nodes get both the red stroke and the gradient fill here.
            foreach (Node node in nodes) { node.Stroke = System.Windows.Media.Brushes.Red; node.Fill = fillBrush; }
        }

        void CommandAllSelectedLinksOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
            IEnumerable<Link> links = this.addflow.SelectedItems.OfType<Link>();
            foreach (Link link in links) { link.Stroke = System.Windows.Media.Brushes.Red; }
        }

        void CommandResetOnClick(object sender, RoutedEventArgs args)
        {
            ResetColors();
        }

        void ResetColors()
        {
            // Original colors
            var items = this.addflow.Items.OfType<Item>().ToArray();
            // Every item's stroke returns to MidnightBlue, and nodes return to the fill held by
            // NodeModel. Links keep whatever else they have, since only Stroke was changed on
            // them.
            foreach (Item item in items)
            {
                item.Stroke = System.Windows.Media.Brushes.MidnightBlue;
                if (item is Node)
                {
                    Node node = item as Node;
                    node.Fill = addflow.NodeModel.Fill;
                }
            }
        }

        void ValidateSomeButtons()
        {
            // Two separate conditions are tracked. The six neighbour commands walk node.Links, so
            // they need at least one selected node. The three selected-item commands need only a
            // non-empty selection. For example, selecting only a link enables the selected-item
            // buttons but leaves the neighbour buttons disabled.
            bool some = addflow.SelectedItems.Count > 0;
            bool anyNode = addflow.SelectedItems.OfType<Node>().Count() > 0;
            CommandInOutNodes.IsEnabled = anyNode; CommandOutNodes.IsEnabled = anyNode; CommandInNodes.IsEnabled = anyNode;
            CommandInOutLinks.IsEnabled = anyNode; CommandOutLinks.IsEnabled = anyNode; CommandInLinks.IsEnabled = anyNode;
            CommandAllSelectedItems.IsEnabled = some; CommandAllSelectedNodes.IsEnabled = some; CommandAllSelectedLinks.IsEnabled = some;

        }
    }
}

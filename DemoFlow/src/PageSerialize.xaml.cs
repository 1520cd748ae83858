/*
 * Builds a small sample flow diagram in one AddFlow control, saves it as XML to isolated storage,
 * and reloads that XML into a second control, addflow2. Three attached properties (NodeType,
 * LinkType, ZorderSerial) sit on nodes and links, so the visual style of each item can be written
 * as a name and rebuilt on load. SaveXML emits all nodes first, then all links. Each link refers
 * to its end nodes by their position in the node list. LoadXML therefore has to create every node
 * before any link, in the same order, so those positions still point to the right nodes. Buttons
 * and the Delete key call straight into the control's own commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Linq;
using Norritia.Silverlight.Flow;
using V = Norritia.Silverlight.Flow;

namespace DemoFlow
{
    public partial class PageSerialize : UserControl
    {
        /// <summary>
        /// Fills the first control with the sample diagram as soon as the page's components exist,
        /// and routes key presses to the Delete handler.
        /// </summary>
        public PageSerialize()
        {
            InitializeComponent();

            CreateDiagram();

            this.KeyDown +=new System.Windows.Input.KeyEventHandler(PageSerialize_KeyDown);
        }

        /// <summary>
        /// Pressing Delete does the same as the Delete button; other keys are ignored.
        /// </summary>
        void PageSerialize_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                addflow.Delete();
            }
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
            // Undo and Redo go through the control's TaskManager, so they act on whatever it has
            // recorded for this control.
            addflow.TaskManager.Undo();
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            addflow.TaskManager.Redo();
        }

        /// <summary>
        /// The combo box index is cast straight to MouseSelection, so its items must be listed in
        /// the same order as that enum's values. The null check skips the update while the field is
        /// not yet assigned.
        /// </summary>
        private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxMode != null)
            {
                addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Helpers.PrintDiagram(addflow, this.Name);
        }


        /// <summary>
        /// Saving always reads from the first control.
        /// </summary>
        private void CommandSaveXMLOnClick(object sender, System.Windows.RoutedEventArgs args)
        {
            SaveLocalFile(addflow);
        }

        /// <summary>
        /// Loading always targets the second control and adds the saved items to whatever it
        /// already holds, since nothing here clears it first.
        /// </summary>
        private void CommandLoadXMLOnClick(object sender, System.Windows.RoutedEventArgs args)
        {
            LoadLocalFile(addflow2);
        }


        #region Diagram

        /// <summary>
        /// XAML markup for the three node shapes, parsed with XamlReader.Load. CreateDiagram and
        /// DeserializeNode use the same strings, so a reloaded node gets the same shape it had when
        /// saved. Stretch='Fill' on the path and polygon makes them scale to the node's size.
        /// </summary>
        static string xamlEllipse = "<Ellipse xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='LightYellow' />";
        static string xamlDocument = "<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Orange' Fill='Gold' Stretch='Fill' Data='M 0,0 H 60 V 40 C 30,30 30,50 0,40 Z' />";
        static string xamlLosange = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Navy' Fill='LightSkyBlue' Stretch='Fill' Points='4,0 8,4 4,8 0,4' />";

        /// <summary>
        /// Each node is tagged with the NodeType that matches its shape, so the shape can be
        /// recreated from the saved name. The first link is left with the default LinkType,
        /// BlueCurve. The second link's red stroke, yellow diamond 10×10 arrow and RedPolyline tag
        /// match the RedPolyline case in DeserializeLink.
        /// </summary>
        void CreateDiagram()
        {
            Node node = addflow.AddNode( 100, 20, 80, 70, "node 1", System.Windows.Markup.XamlReader.Load(xamlEllipse) );
            SetNodeType(node, NodeType.Ellipse);

            node = addflow.AddNode( 300, 25, 60, 60, "node 2", System.Windows.Markup.XamlReader.Load(xamlLosange) );
            SetNodeType(node, NodeType.Losange);

            node = addflow.AddNode( 100, 300, 80, 80, "node 3", System.Windows.Markup.XamlReader.Load(xamlDocument) );
            SetNodeType(node, NodeType.Document);

            // nodes[0..2] are the first three Node children in Children order.
            Node[] nodes = addflow.Children.OfType<Node>().ToArray();
            Link link = addflow.AddLink( nodes[0], nodes[1], "link 2" );
            link.LineStyle = LineStyle.Bezier;           
            link.ArrowDstFill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            link.ArrowDstGeometry = Norritia.Silverlight.Arrows.PredefinedArrow.GetLinkArrowGeometry(Norritia.Silverlight.Arrows.LinkArrowStyle.Normal);

            link = addflow.AddLink( nodes[1], nodes[2], "link 1" );
            link.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            // The extra bend point brings this link to three points, so SaveXML writes its Points
            // element and the bend survives a round trip.
            link.AddPoint(new System.Windows.Point(330, 250));
            link.ArrowDstWidth = 10;
            link.ArrowDstHeight = 10;
            link.ArrowDstGeometry = Norritia.Silverlight.Arrows.PredefinedArrow.GetLinkArrowGeometry(Norritia.Silverlight.Arrows.LinkArrowStyle.Diamond);
            link.ArrowDstFill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
            SetLinkType(link, LinkType.RedPolyline);
        }


        /// <summary>
        /// A null node reads as Ellipse, the same as the registered default, so callers never need
        /// to check for null first.
        /// </summary>
        public static NodeType GetNodeType(Node node)
        {
            if (node == null) return NodeType.Ellipse;
            return (NodeType)node.GetValue(NodeTypeProperty);
        }
        public static void SetNodeType(Node node, NodeType value)
        {
            if (node !=null) node.SetValue(NodeTypeProperty, value);
        }

        /// <summary>
        /// Attached property that records which shape template a node uses. It is saved as the enum
        /// name and drives the switch in DeserializeNode.
        /// </summary>
        public static readonly DependencyProperty NodeTypeProperty =
            DependencyProperty.RegisterAttached("NodeType", typeof(NodeType), typeof(PageSerialize), new PropertyMetadata(NodeType.Ellipse));

        public enum NodeType { Ellipse, Losange, Document }

        /// <summary>
        /// A null link reads as BlueCurve, matching the property's default metadata.
        /// </summary>
        public static LinkType GetLinkType(Link link)
        {
            if (link == null) return LinkType.BlueCurve;
            return (LinkType)link.GetValue(LinkTypeProperty);
        }
        public static void SetLinkType(Link link, LinkType value)
        {
            if (link != null) link.SetValue(LinkTypeProperty, value);
        }
        public static readonly DependencyProperty LinkTypeProperty =
            DependencyProperty.RegisterAttached("LinkType", typeof(LinkType), typeof(PageSerialize), new PropertyMetadata(LinkType.BlueCurve));

        

        public enum LinkType { BlueCurve, RedPolyline }

        /// <summary>
        /// Holds the Children index an item had when it was saved. Loading only stores this value
        /// and does not reorder the control's children.
        /// </summary>
        internal static int GetZorderSerial(DependencyObject item)
        {
            if (item == null) return 0;
            return (int)item.GetValue(ZorderSerialProperty);
        }
        internal static void SetZorderSerial(DependencyObject item, int value)
        {
            if (item != null) item.SetValue(ZorderSerialProperty, value);
        }
        // Using a DependencyProperty as the backing store for ZorderSerial.  This enables animation, styling, binding, etc...
        static readonly DependencyProperty ZorderSerialProperty =
            DependencyProperty.RegisterAttached("ZorderSerial", typeof(int), typeof(PageSerialize), new PropertyMetadata(0));


        #endregion Diagram

        #region Save XML

        /// <summary>
        /// CreateFile replaces any earlier diagram.xml in the application's user store. The whole
        /// document is built in memory before it is written.
        /// </summary>
        private static void SaveLocalFile(AddFlow addflow)
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream fs = isolatedStorage.CreateFile("diagram.xml"))
                {
                    XElement root = SaveXML(addflow);
                    root.Save(fs);
                }
            }
        }

        /// <summary>
        /// Opening with FileMode.Open throws if diagram.xml has not been saved yet. The stream
        /// stays open only while XElement.Load reads it.
        /// </summary>
        private static void LoadLocalFile(AddFlow addflow)
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream fs = isolatedStorage.OpenFile("diagram.xml", System.IO.FileMode.Open))
                {
                    XElement root = XElement.Load(fs);
                    LoadXML(addflow, root);
                }
            }
        }

        /// <summary>
        /// Reads the root produced by SaveXML. Nodes are added in document order and collected in
        /// addedNodes, because each link's Org and Dst are indexes into that list. If an index is
        /// out of range, the list indexer throws and loading stops partway, leaving the items
        /// already added in place.
        /// </summary>
        internal static void LoadXML(AddFlow addflow, XElement root)
        {
            int nodes = int.Parse(root.Attribute("Nodes").Value);
            int links = int.Parse(root.Attribute("Links").Value);

            List<Node> addedNodes = new List<Node>();

            // add nodes
            foreach (XElement nodeXML in root.Elements("Nodes").Elements("Node"))
            {
                Node node = DeserializeNode(addflow, nodeXML);
                addedNodes.Add(node);
            }

            // add links
            foreach (XElement linkXML in root.Elements("Links").Elements("Link"))
            {
                Link link = DeserializeLink(addflow, linkXML, addedNodes);
            }
        }

        /// <summary>
        /// Width, Height, Left and Top are parsed with the invariant culture to match XAttribute's
        /// culture-independent number format. Enum.Parse is case-sensitive here, so NodeType must
        /// be an exact enum name such as "Losange". The node is created with null text, and its
        /// text is filled in only when a Text element exists.
        /// </summary>
        private static Node DeserializeNode(AddFlow addflow, XElement nodeXML)
        {
            double width = double.Parse(nodeXML.Attribute("Width").Value, System.Globalization.CultureInfo.InvariantCulture);
            double height = double.Parse(nodeXML.Attribute("Height").Value, System.Globalization.CultureInfo.InvariantCulture);
            double left = double.Parse(nodeXML.Attribute("Left").Value, System.Globalization.CultureInfo.InvariantCulture);
            double top = double.Parse(nodeXML.Attribute("Top").Value, System.Globalization.CultureInfo.InvariantCulture);
            int zorder = int.Parse(nodeXML.Attribute("ZOrder").Value);
            NodeType type = (NodeType)Enum.Parse(typeof(NodeType), nodeXML.Attribute("NodeType").Value, false);
            
            // create node
            Node addedNode = addflow.AddNode(left, top, width, height, null);
            if (addedNode != null)
            {
                SetZorderSerial(addedNode, zorder);
                SetNodeType(addedNode, type);
                if (nodeXML.Element("Text") != null) addedNode.Text = nodeXML.Element("Text").Value;

                // Each node gets its own freshly parsed shape chosen by its saved type. An unknown
                // value cannot reach this point, because Enum.Parse would already have thrown.
                switch (type)
                {
                    case NodeType.Ellipse:
                        addedNode.Content = System.Windows.Markup.XamlReader.Load(xamlEllipse); break;
                    case NodeType.Losange:
                        addedNode.Content = System.Windows.Markup.XamlReader.Load(xamlLosange); break;
                    case NodeType.Document:
                        addedNode.Content = System.Windows.Markup.XamlReader.Load(xamlDocument); break;
                }
            }
            return addedNode;
        }


        /// <summary>
        /// Org and Dst are positions in the list of nodes loaded so far. For example, Org="1"
        /// Dst="2" links the second loaded node to the third.
        /// </summary>
        private static Link DeserializeLink(AddFlow addflow, XElement linkXML, List<Node> addedNodes)
        {
            int org = int.Parse(linkXML.Attribute("Org").Value);
            int dst = int.Parse(linkXML.Attribute("Dst").Value);
            Node orgNode = addedNodes[org];
            Node dstNode = addedNodes[dst];
            int zorder = int.Parse(linkXML.Attribute("ZOrder").Value);
            LinkType type = (LinkType)Enum.Parse(typeof(LinkType), linkXML.Attribute("LinkType").Value,false);

            // create link
            Link addedLink = addflow.AddLink( orgNode, dstNode, null );
            if (addedLink != null)
            {
                SetZorderSerial(addedLink, zorder);
                if (linkXML.Element("Text") != null) addedLink.Text = linkXML.Element("Text").Value;
                // A missing LineStyle element means the saved link was Polyline, and the link
                // keeps whatever style AddLink gave it.
                if (linkXML.Element("LineStyle") != null) addedLink.LineStyle = (Norritia.Silverlight.Flow.LineStyle)Enum.Parse(typeof(LineStyle), linkXML.Element("LineStyle").Value, false);
                // Points is present only when SaveXML found a bend or a fixed connection mode.
                // Otherwise the link keeps the two end points AddLink computed.
                if (linkXML.Element("Points") != null)
                {
                    string points = linkXML.Element("Points").Value;
                    addedLink.Points = Parse(points);
                }
                // Stroke and arrow settings are not stored in the XML. They are rebuilt here from
                // the LinkType name.
                switch (type)
                {
                    case LinkType.BlueCurve:
                        addedLink.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                        addedLink.ArrowDstFill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        addedLink.ArrowDstGeometry = Norritia.Silverlight.Arrows.PredefinedArrow.GetLinkArrowGeometry( Norritia.Silverlight.Arrows.LinkArrowStyle.Normal );
                        break;
                    case LinkType.RedPolyline:
                        addedLink.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                        addedLink.ArrowDstWidth = 10;
                        addedLink.ArrowDstHeight = 10;
                        addedLink.ArrowDstFill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
                        addedLink.ArrowDstGeometry = Norritia.Silverlight.Arrows.PredefinedArrow.GetLinkArrowGeometry( Norritia.Silverlight.Arrows.LinkArrowStyle.Diamond );
                        break;
                }
            }
            return addedLink;
        }



        /// <summary>
        /// Turns the text from Format back into points by reading tokens two at a time, the first
        /// as X and the second as Y. NextTokenRequired is used for the Y token, so an X value with
        /// no matching Y is not silently dropped. An empty string yields an empty collection.
        /// </summary>
        public static System.Windows.Media.PointCollection Parse(string source)
        {
            System.Windows.Media.PointCollection points = new System.Windows.Media.PointCollection();

            TokenizerHelper tokenizer = new TokenizerHelper(source, System.Globalization.CultureInfo.InvariantCulture);
            while (tokenizer.NextToken() == true)
            {
                System.Windows.Point p = new System.Windows.Point(
                    Convert.ToDouble(tokenizer.GetCurrentToken(), System.Globalization.CultureInfo.InvariantCulture),
                    Convert.ToDouble(tokenizer.NextTokenRequired(), System.Globalization.CultureInfo.InvariantCulture));
                points.Add(p);
            }

            return points;
        }

        /// <summary>
        /// Save XML
        /// </summary>
        internal static XElement SaveXML(AddFlow addflow)
        {
            // These queries are lazy and are enumerated several times. nodes.ToList() fixes one
            // node order, and GetLinksXML uses that order to turn each link's end nodes into
            // indexes.
            IEnumerable<Node> nodes = addflow.Children.OfType<Node>();
            IEnumerable<Link> links = addflow.Children.OfType<Link>();

            XElement xmlNodes = GetNodesXML(addflow, nodes);
            XElement xmlLinks = GetLinksXML(addflow, nodes.ToList(), links);

            // The root carries the node and link counts as attributes. Its child elements are
            // Nodes, then Links, which is the order LoadXML needs.
            XAttribute xmlAttribNodes = new XAttribute("Nodes", nodes.Count());
            XAttribute xmlAttribLinks = new XAttribute("Links", links.Count());
            XElement xmlDiagram = new XElement("AddFlow", xmlAttribNodes, xmlAttribLinks);
            xmlDiagram.Add(xmlNodes);
            xmlDiagram.Add(xmlLinks);
            return xmlDiagram;
        }

        private static XElement GetNodesXML(AddFlow addflow, IEnumerable<Node> nodes)
        {
            // One Node element per node, with position, size, Children index as ZOrder, and
            // NodeType as an enum name. The Text child is omitted for null or empty text because
            // XElement skips null content.
            XElement xmlNodes = new XElement("Nodes", nodes
                .Select(node => new XElement("Node",
                                    new XAttribute("Left", node.Location.X),
                                    new XAttribute("Top", node.Location.Y),
                                    new XAttribute("Width", node.Size.Width),
                                    new XAttribute("Height", node.Size.Height),
                                    new XAttribute("ZOrder",addflow.Children.IndexOf(node)),
                                    new XAttribute("NodeType", GetNodeType(node)),
                                    string.IsNullOrEmpty(node.Text) ? null : new XElement("Text", node.Text)
                ))
                    );
            return xmlNodes;
        }

        private static XElement GetLinksXML(AddFlow addflow, List<Node> listnodes, IEnumerable<Link> links)
        {
            // Each link's points are formatted once, up front, in the anonymous pair. They are
            // only written under the condition below.
            XElement xmlLinks = new XElement("Links", links
                .Select(link => new { link = link, strPoints = Format(link.Points) })
                .Select(e => new XElement("Link",
                                    new XAttribute("Org", listnodes.IndexOf(e.link.Org)),
                                    new XAttribute("Dst", listnodes.IndexOf(e.link.Dst)),
                                    new XAttribute("ZOrder", addflow.Children.IndexOf(e.link)),
                                    new XAttribute("LinkType", GetLinkType(e.link)),
                                    string.IsNullOrEmpty(e.link.Text) ? null : new XElement("Text", e.link.Text),
                                    e.link.LineStyle == LineStyle.Polyline ? null : new XElement("LineStyle", e.link.LineStyle),
                                    (e.link.Points.Count == 2 && e.link.Org.OutConnectionMode == Norritia.Silverlight.Flow.ConnectionMode.Any && e.link.Dst.InConnectionMode == Norritia.Silverlight.Flow.ConnectionMode.Any) ? null : new XElement("Points", e.strPoints)
                ))
                    );
            return xmlLinks;
        }

        /// <summary>
        /// Joins the points with single spaces, for example (330, 250) and (10.5, 20) become
        /// "330,250 10.5,20". A null collection throws ArgumentNullException rather than producing
        /// empty text.
        /// </summary>
        private static string Format(System.Windows.Media.PointCollection value)
        {
            if (value == null) throw new ArgumentNullException("value");
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < value.Count; i++)
            {
                if (i > 0) stringBuilder.Append(" ");
                stringBuilder.Append(Format(value[i]));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes one point as "X,Y", with no space, so the comma separates coordinates and spaces
        /// separate points.
        /// </summary>
        private static string Format(System.Windows.Point value)
        {
            return string.Format("{0},{1}", Format(value.X), Format(value.Y));
        }

        /// <summary>
        /// The invariant culture keeps the decimal separator a dot in every locale. The "0.###"
        /// pattern keeps at most three decimals and drops trailing zeros, so 250.12345 becomes
        /// "250.123" and 330.0 becomes "330".
        /// </summary>
        private static string Format(double value)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.###}", value);
        }

        #endregion
    }
}

namespace DemoFlow
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Norritia.WPF.Flow;
    using Norritia.WPF.Geometries;

    /// <summary>
    /// Show the line styles of the links. We create the diagram in C#.
    /// </summary>
    public partial class LineStyles : Page
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LineStyles()
        {
            this.InitializeComponent();
            this.Loaded += this.LineStyles_Loaded;
        }

        /// <summary>
        /// The Loaded event of the Page is executed.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void LineStyles_Loaded(object sender, RoutedEventArgs e)
        {
            // Each Loaded event runs CreateDiagram again and adds another full set of nodes and
            // links.
            this.CreateDiagram(this.addflow);
        }

        /// <summary>
        /// Create the diagram.
        /// </summary>
        /// <param name="addflow">Control 'addflow'</param>
        private void CreateDiagram(AddFlow addflow)
        {
            // By default, the links don't have an arrow. It can be added to the LinkModel, that provides the default
            // values of the link properties.
            addflow.LinkModel.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry(LinkArrowStyle.Arrow, 8, 8);

            // We create a couple of nodes, one on the left and the other on the right.
            this.AddNode(addflow, 50, 20, 40, 40);
            // Nodes are added in pairs, left then right, so nodes[2k] and nodes[2k+1] are the two
            // ends of the link in row k.
            this.AddNode(addflow, 400, 80, 40, 40);

            // We create more nodes
            this.AddNode(addflow, 50, 100, 40, 40);
            this.AddNode(addflow, 400, 160, 40, 40);

            this.AddNode(addflow, 50, 180, 40, 40);
            this.AddNode(addflow, 400, 240, 40, 40);

            this.AddNode(addflow, 50, 260, 40, 40);
            this.AddNode(addflow, 400, 320, 40, 40);

            this.AddNode(addflow, 50, 340, 40, 40);
            this.AddNode(addflow, 400, 400, 40, 40);

            // The nodes
            Node[] nodes = addflow.Items.OfType<Node>().ToArray();

            // We create the links, changing the line style in each link.
            // There are five line styles: Polyline (default value), Bezier, Spline, Orthogonal and Database.
            Link link1 = this.AddLink(addflow, nodes[0], nodes[1], "polyline");
            // The extra points make a polyline bend between its two ends: the link goes from the
            // left node through (225,20) and (275,100) to the right node.
            link1.AddPoint(new Point(225, 20));
            link1.AddPoint(new Point(275, 100));

            Link link2 = this.AddLink(addflow, nodes[2], nodes[3], "bezier");
            link2.LineStyle = LineStyle.Bezier;

            Link link3 = this.AddLink(addflow, nodes[4], nodes[5], "spline");
            link3.LineStyle = LineStyle.Spline;
            // A spline passes through its control point, so the curve runs through (225,200) on
            // its way from node 4 to node 5.
            link3.AddPoint(new Point(225, 200));

            Link link4 = this.AddLink(addflow, nodes[6], nodes[7], "orthogonal");
            link4.LineStyle = LineStyle.Orthogonal;

            Link link5 = this.AddLink(addflow, nodes[8], nodes[9], "database");
            link5.LineStyle = LineStyle.Database;
        }

        /// <summary>
        /// Add a Node.
        /// </summary>
        /// <param name="addflow">Control 'addflow'</param>
        /// <param name="left">Left</param>
        /// <param name="top">Top</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <returns>The node</returns>
        private Node AddNode(AddFlow addflow, float left, float top, float width, float height)
        {
            // The node is given no text because these nodes only serve as link ends; the link text
            // names the line style.
            Node node = new Node(left, top, width, height, null, addflow);
            addflow.AddNode(node);
            return node;
        }

        /// <summary>
        /// Add a link.
        /// </summary>
        /// <param name="addflow">Control 'addflow'</param>
        /// <param name="org">Origin node</param>
        /// <param name="dst">Destination node</param>
        /// <param name="text">Text of the link</param>
        /// <returns>The link</returns>
        private Link AddLink(AddFlow addflow, Node org, Node dst, string text)
        {
            Link link = new Link(org, dst, text, addflow);   
            addflow.AddLink(link);
            return link;
        }
    }
}

/*
 * A WPF page that, when it is loaded, fills its addflow control with a demo chart. The chart has
 * three nodes with custom outlines, three links and a caption. One link starts and ends on the
 * same node. After the nodes, links and caption are added to the control, CreateDiagram places
 * points on two links and gives every node the same drop shadow.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Norritia.WPF.Geometries;
using Norritia.WPF.Flow;


namespace DemoFlow {
    /// <summary>
    /// Interaction logic for stretchinglinks.xaml
    /// </summary>
    public partial class StretchingLinks : Page {
        /// <summary>
        /// A single effect instance that all three nodes' visuals share.
        /// </summary>
        System.Windows.Media.Effects.DropShadowEffect shadowEffect;

        public StretchingLinks() {
            InitializeComponent();

            // The chart is built only once the page raises Loaded, after InitializeComponent has
            // created the addflow element.
            Loaded += StretchingLinks_Loaded;

            shadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
            shadowEffect.Color = Colors.Silver;
            // Direction is in degrees, counter-clockwise from the right, so 45 casts the shadow up
            // and to the right.
            shadowEffect.Direction = 45;
        }

        /// <summary>
        /// StretchingLinks_Loaded : callback called when elements have been loaded in memory
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StretchingLinks_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.CreateDiagram(this.addflow);
        }

        /// <summary>
        /// CreateDiagram : this method shows how to build a flow chart
        /// </summary>
        /// <param name="addflow"></param>
        void CreateDiagram(AddFlow addflow) {
            //models
            addflow.NodeModel.Fill = Brushes.LightYellow;
            addflow.LinkModel.Stroke = Brushes.Blue;
            addflow.LinkModel.Foreground = Brushes.Red;

            //nodes
            Node n1 = new Node(50, 50, 80, 80, "First node", addflow);
            Node n2 = new Node(280, 160, 100, 80, "Second node", addflow);
            n2.Geometry = new RectangleGeometry(new System.Windows.Rect(0, 0, 64, 64));
            Node n3 = new Node(50, 210, 80, 80, "Third node", addflow);
            // The path runs from the origin right to x=60 and down to y=40, then takes a cubic
            // Bezier curve back to (0,40) and closes. The result is a box with a wavy bottom edge.
            n3.Geometry = System.Windows.Media.Geometry.Parse("M 0,0 H 60 V 40 C 30,30 30,50 0,40 Z");

            //links
            Link l1 = new Link(n1, n2, "link 1", addflow);
            // The source and destination are both n2, so this link loops back onto the same node.
            Link l2 = new Link(n2, n2, "link 2", addflow);
            l2.LineStyle = LineStyle.Bezier;
            // A closed triangle through (0,0), (8,4) and (0,8), 8 units long and pointing along
            // +x.
            l2.ArrowGeometryDst = System.Windows.Media.Geometry.Parse("M0,0 8,4 0,8 Z");
            Link l3 = new Link(n2, n3, "link 3", addflow);
            l3.LineStyle = LineStyle.VHV;
            // The tip is at (12,4). The path returns to start at (3,4), so the back of the
            // arrowhead is notched inward instead of flat.
            l3.ArrowGeometryDst = System.Windows.Media.Geometry.Parse("M3,4 L0,0 12,4 0,8 z");

            //caption
            Caption cap = new Caption(260, 30, 220, 20, "Stretching links", null, addflow);
            cap.Foreground = Brushes.Blue;
            cap.Stroke = Brushes.Transparent;
            cap.FontSize = 14;

            //add to AddFlow
            addflow.AddNode(n1);
            addflow.AddNode(n2);
            addflow.AddNode(n3);
            addflow.AddLink(l1);
            addflow.AddLink(l2);
            addflow.AddLink(l3);
            addflow.AddCaption(cap);

            // These point changes come after all the AddNode and AddLink calls. SetPoint takes a
            // point and an index, so here indexes 1 and 2 of l2 are set.
            l1.AddPoint(new System.Windows.Point(90, 180));
            l1.AddPoint(new System.Windows.Point(220, 40));
            l2.SetPoint(new System.Windows.Point(280, 50), 1);
            l2.SetPoint(new System.Windows.Point(420, 50), 2);

            //effect
            n1.Visual.Effect = shadowEffect;
            n2.Visual.Effect = shadowEffect;
            n3.Visual.Effect = shadowEffect;
        }
    }
}

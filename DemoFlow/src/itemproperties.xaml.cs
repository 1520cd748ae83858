namespace DemoFlow
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Norritia.WPF.Flow;

    /// <summary>
    /// Set some properties in items. We create the diagram in C#, for didactic purposes.
    /// </summary>
    public partial class ItemProperties : Page
    {
        /// <summary>
        /// Node effect
        /// </summary>
        private DropShadowEffect shadowEffect;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public ItemProperties()
        {
            this.InitializeComponent();

            // The diagram is built on Loaded, not in the constructor, so the items are created
            // once the control is loaded and n1.Visual is available when the effect is set.
            this.Loaded += this.ItemProperties_Loaded;

            // One effect instance is shared by all three nodes.
            this.shadowEffect = new DropShadowEffect();
            this.shadowEffect.Color = Colors.Silver;
            this.shadowEffect.Direction = 45;
        }

        /// <summary>
        /// The Loaded event of the Page is executed.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void ItemProperties_Loaded(object sender, RoutedEventArgs e)
        {
            this.CreateDiagram(this.addflow);
        }

        /// <summary>
        /// Create the diagram.
        /// </summary>
        /// <param name="addflow">Control 'addflow'</param>
        private void CreateDiagram(AddFlow addflow)
        {
            // We create some nodes. The default values of the properties of an item are in addflow.NodeModel, created automatically with addflow.
            // Most properties have default values, so that we don't need to set values for them if we are happy with these defauls.
            Node n1 = new Node(50, 50, 80, 80, "First node", addflow);
            n1.Fill = Brushes.LightYellow;

            Node n2 = new Node(280, 160, 100, 80, "Second node", addflow);
            n2.Fill = Brushes.LightYellow;
            // The geometry is 64 by 64, while the node is 100 by 80, so the shape is presumably
            // drawn scaled to the node bounds.
            n2.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));

            Node n3 = new Node(50, 210, 80, 80, "Third node", addflow);
            n3.Fill = Brushes.LightYellow;
            n3.Geometry = Geometry.Parse("M 0,0 H 60 V 40 C 30,30 30,50 0,40 Z");

            Link link1 = new Link(n1, n2, "link 1", addflow);
            link1.Stroke = Brushes.Blue;
            link1.Foreground = Brushes.Red;

            // Both ends are n2, so this link loops back to the node it starts from; the Bezier
            // style lets that loop be drawn as a curve.
            Link link2 = new Link(n2, n2, "link 2", addflow);
            link2.Stroke = Brushes.Blue;
            link2.LineStyle = LineStyle.Bezier;
            link2.Foreground = Brushes.Red;
            link2.ArrowGeometryDst = Geometry.Parse("M0,0 8,4 0,8 Z");

            Link link3 = new Link(n2, n3, "link 3", addflow);
            link3.Stroke = Brushes.Blue;
            link3.LineStyle = LineStyle.Orthogonal;
            link3.ArrowGeometryDst = Geometry.Parse("M3,4 L0,0 12,4 0,8 z");

            Caption caption1 = new Caption(200, 30, 220, 20, "Node and link properties", null, addflow);
            caption1.Foreground = Brushes.Blue;
            caption1.Stroke = Brushes.Transparent;
            caption1.FontSize = 14;

            // We add the items to the diagram
            addflow.AddNode(n1);
            addflow.AddNode(n2);
            addflow.AddNode(n3);
            addflow.AddLink(link1);
            addflow.AddLink(link2);
            addflow.AddLink(link3);
            addflow.AddCaption(caption1);

            // Visual is used only after AddNode, since the nodes receive their visuals once they
            // are in the diagram.
            n1.Visual.Effect = this.shadowEffect;
            n2.Visual.Effect = this.shadowEffect;
            n3.Visual.Effect = this.shadowEffect;
        }
    }
}

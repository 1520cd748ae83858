/*
 * Builds a demo diagram on page load that shows default styling. Node fill and link stroke and
 * foreground are set once on the models, while single items override geometry, line style, arrow
 * shape and caption look. Every item is created and styled first and added to the control
 * afterwards. The shared drop shadow is applied last, through each node's Visual.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class DefaultProperties:Page
	{
		/// <summary>
		/// One DropShadowEffect instance is built in the constructor, with a silver color at
		/// direction 45, and is assigned to all three nodes.
		/// </summary>
		DropShadowEffect shadowEffect;

		public DefaultProperties()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(DefaultProperties_Loaded);
			shadowEffect = new DropShadowEffect();
			shadowEffect.Color = Colors.Silver;
			shadowEffect.Direction = 45;
		}

		private void DefaultProperties_Loaded(object sender, RoutedEventArgs e)
		{
			CreateDiagram(this.addflow);
		}

		private void CreateDiagram(AddFlow addflow)
		{
			//we could write diretly in AddFlow.NodeModel
			addflow.NodeModel.Fill = Brushes.LightYellow;

			//we could write diretly in AddFlow.LinkModel
			addflow.LinkModel.Stroke = Brushes.Blue;
			addflow.LinkModel.Foreground = Brushes.Red;

			// nodes
			Node node1 = new Node(50, 50, 80, 80, "First node", addflow);
			Node node2 = new Node(280, 160, 100, 80, "Second node", addflow);
			node2.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));
			Node node3 = new Node(50, 210, 80, 80, "Third node", addflow);
			node3.Geometry = Geometry.Parse("M 0,0 H 60 V 40 C 30,30 30,50 0,40 Z");

			// links
			Link link1 = new Link(node1, node2, "link 1", addflow);
			// link2 starts and ends at node2, so it links the node to itself.
			Link link2 = new Link(node2, node2, "link 2", addflow);
			link2.LineStyle = LineStyle.Bezier;
			link2.ArrowGeometryDst = Geometry.Parse("M0,0 8,4 0,8 Z");
			Link link3 = new Link(node2, node3, "link 3", addflow);
			link3.LineStyle = LineStyle.Polyline;
			link3.ArrowGeometryDst = Geometry.Parse("M3,4 L0,0 12,4 0,8 z");

			// caption
			Caption caption = new Caption(200, 30, 220, 20, "Default properties", null, addflow);
			caption.Foreground = Brushes.Blue;
			caption.Stroke = Brushes.Transparent;
			caption.FontSize = 14;
			
			// add
			addflow.AddNode(node1);
			addflow.AddNode(node2);
			addflow.AddNode(node3);

			addflow.AddLink(link1);
			addflow.AddLink(link2);
			addflow.AddLink(link3);

			addflow.AddCaption(caption);

			// shadow effect in diagram elements
			node1.Visual.Effect = shadowEffect;
			node2.Visual.Effect = shadowEffect;
			node3.Visual.Effect = shadowEffect;
		}
	}
}

/*
 * Builds a demo diagram once the page has loaded. It first sets default stroke, fill and a 64 by
 * 64 rectangle geometry on the node and caption models, then adds three groups of items to the
 * AddFlow control. The first group is one caption owned by a node. The second is five captions
 * with different Dock values, all owned by one large node. The third is three captions owned by a
 * link, differing only in AnchorPositionOnLink.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class Captions : Page
	{
		public Captions()
		{
			InitializeComponent();
			// The diagram is built from the Loaded handler, after InitializeComponent has created
			// the addflow element.
			this.Loaded += new RoutedEventHandler(Captions_Loaded);
		}

		private void Captions_Loaded(object sender, RoutedEventArgs e)
		{
			CreateDiagram(this.addflow);
		}

		private void CreateDiagram(AddFlow addflow)
		{
			// These model values are set before any Node or Caption below is constructed.
			addflow.NodeModel.Stroke = Brushes.Blue;
			addflow.NodeModel.Fill = Brushes.LightBlue;
			addflow.NodeModel.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));
			addflow.CaptionModel.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));

			// floating caption
			Node node1 = new Node(40, 100, 80, 80, null, addflow);
			addflow.AddNode(node1);
			// The caption spans y 60 to 80, leaving a 20 unit gap above node1, which starts at y
			// 100.
			Caption caption1 = new Caption(40, 60, 80, 20, "caption 1", node1, addflow);
			addflow.AddCaption(caption1);

			// docked captions
			Node node2 = new Node(460, 40, 250, 200, null, addflow);
			addflow.AddNode(node2);

			// Each of the five captions is owned by node2 and gets a transparent stroke, its own
			// fill and one Dock value. The number in each caption's text follows the order in
			// which it is added below.
			Caption caption2 = new Caption(50, 130, 90, 20, "1: Top", node2, addflow);
			caption2.Stroke = Brushes.Transparent;
			caption2.Fill = Brushes.LightGreen;
			caption2.Dock = DockStyle.Top;
			caption2.IsHitTestVisible = false;

			Caption caption3 = new Caption(50, 160, 60, 20, "2: Left", node2, addflow);
			caption3.Stroke = Brushes.Transparent;
			caption3.Fill = Brushes.Yellow;
			caption3.Dock = DockStyle.Left;
			caption3.IsHitTestVisible = false;

			Caption caption4 = new Caption(50, 190, 60, 20, "3: Bottom", node2, addflow);
			caption4.Stroke = Brushes.Transparent;
			caption4.Fill = Brushes.LightSalmon;
			caption4.Dock = DockStyle.Bottom;
			caption4.IsHitTestVisible = false;

			Caption caption5 = new Caption(50, 220, 60, 20, "4: Right", node2, addflow);
			caption5.Stroke = Brushes.Transparent;
			caption5.Fill = Brushes.LightGray;
			caption5.Dock = DockStyle.Right;
			caption5.IsHitTestVisible = false;

			Caption caption6 = new Caption(50, 250, 90, 20, "5: Fill", node2, addflow);
			caption6.Stroke = Brushes.Transparent;
			caption6.Fill = Brushes.LightSlateGray;
			caption6.Dock = DockStyle.Fill;
			caption6.IsHitTestVisible = false;

			addflow.AddCaption(caption2);
			addflow.AddCaption(caption3);
			addflow.AddCaption(caption4);
			addflow.AddCaption(caption5);
			addflow.AddCaption(caption6);

			// movable Caption
			Node node3 = new Node(60, 400, 40, 40, null, addflow);
			addflow.AddNode(node3);
			Node node4 = new Node(660, 400, 40, 40, null, addflow);
			addflow.AddNode(node4);
			Link link6 = new Link(node3, node4, null, addflow);
			addflow.AddLink(link6);

			// The three captions sit side by side between the nodes. node3 ends at x 100, the
			// captions cover 100 to 240, 310 to 450 and 520 to 660, and node4 begins at 660.
			Caption caption7 = new Caption(100, 380, 140, 20, "AnchorPositionOnLink 0", link6, addflow);
			caption7.AnchorPositionOnLink = 0;
			addflow.AddCaption(caption7);

			Caption caption8 = new Caption(310, 380, 140, 20, "AnchorPositionOnLink 0.5", link6, addflow);
			caption8.AnchorPositionOnLink = 0.5;
			addflow.AddCaption(caption8);

			Caption caption9 = new Caption(520, 380, 140, 20, "AnchorPositionOnLink 1", link6, addflow);
			caption9.AnchorPositionOnLink = 1d;
			addflow.AddCaption(caption9);
		}
	}
}

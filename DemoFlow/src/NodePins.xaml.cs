/*
 * Builds a pin demo in which every node gets four connection pins from the NodeModel layout and
 * one node overrides it with three. A single Bezier link then joins two nodes by explicit pin
 * indices, with pin mode set for both outgoing and incoming connections.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class NodePins : Page
	{
		public NodePins()
		{
			InitializeComponent();
			this.Loaded += NodePins_Loaded;
		}

		void NodePins_Loaded(object sender, RoutedEventArgs e)
		{
			this.CreateDiagram( this.addflow );
		}

		void CreateDiagram( Norritia.WPF.Flow.AddFlow addflow )
		{
			// Modify pin colors before nodes are created
			addflow.PinFill = Brushes.LimeGreen;
			addflow.PinStroke = Brushes.LimeGreen;

			// Modify the node model attributes
			addflow.NodeModel.Fill = Brushes.LightYellow;

			// Pins are listed left, top, right, bottom, so their indices run 0 to 3; the link
			// below from index 2 to index 0 runs from point (100, 50) to point (0, 50), the right
			// and left sides.
			addflow.NodeModel.PinsLayout = new PointCollection
			{
				new Point( 0, 50 ),
				new Point( 50, 0 ),
				new Point( 100, 50 ),
				new Point( 50, 100 )
			};

			// Authorize user to add new links
			addflow.NodeModel.OutConnectionMode = ConnectionMode.Pin;
			addflow.NodeModel.InConnectionMode = ConnectionMode.Pin;

			addflow.LinkModel.LineStyle = LineStyle.Bezier;
			addflow.LinkModel.Stroke = Brushes.Navy;
			addflow.LinkModel.ArrowGeometryDst = Geometry.Parse( "M3,4L0,0 12,4 0,8z" );

			// Create nodes
			Node node1 = new Node( 100, 30, 80, 80, "I have 4 pins", addflow );
			Node node2 = new Node( 400, 250, 80, 80, "I have 4 pins", addflow );
			{
				Node node3 = new Node( 400, 30, 80, 80, "I have 3 pins", addflow );
				// This per-node layout replaces the model's four pins and drops the top one, so on
				// node3 index 1 is the right pin and index 2 the bottom pin.
				node3.PinsLayout = new PointCollection
				{
					new Point( 0, 50 ),
					new Point( 100, 50 ),
					new Point( 50, 100 )
				};
				addflow.AddNode( node1 );
				addflow.AddNode( node2 );
				addflow.AddNode( node3 );
			}

			// Create one link from right pin to left pin
			this.AddLink( addflow, node1, node2, 2, 0 );
		}

		Link AddLink( AddFlow addflow, Node org, Node dst, int pinOrgIndex, int pinDstIndex )
		{
			Link link = new Link( org, dst, pinOrgIndex, pinDstIndex, "", addflow );
			addflow.AddLink( link );
			return link;
		}
	}
}

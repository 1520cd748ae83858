/*
 * Shows the nine TextPosition anchors on a three by three grid of rectangular nodes, each with
 * two-line text that names its own anchor. Loaded hands the page's addflow control to
 * CreateDiagram. CreateDiagram sets the NodeModel defaults, including a text margin, before it
 * constructs any node.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class NodeText : Page
	{
		public NodeText()
		{
			InitializeComponent();
			// The addflow field exists only after InitializeComponent and is first used when
			// Loaded fires.
			this.Loaded += NodeText_Loaded;
		}

		void NodeText_Loaded( object sender, RoutedEventArgs e )
		{
			this.CreateDiagram( this.addflow );
		}

		void CreateDiagram( Norritia.WPF.Flow.AddFlow addflow )
		{
			// Modify the node model attributes to have nodes with a rectangular shape
			this.addflow.NodeModel.Geometry = new RectangleGeometry( new Rect( 0, 0, 1, 1 )  );
			this.addflow.NodeModel.Stroke = Brushes.Blue;
			this.addflow.NodeModel.Fill = Brushes.LightYellow;
			this.addflow.NodeModel.Foreground = Brushes.Navy;
			this.addflow.NodeModel.StrokeThickness = 2;
			this.addflow.NodeModel.FontSize = 11;
			this.addflow.NodeModel.TextMargin = new Thickness( 10, 10, 10, 10 );

			// Create nodes
			{
				// Each string holds a CRLF break so it shows as two lines. The boxes are 120 by 80
				// and sit at x 50, 250, 450 and y 20, 120, 220.
				Node node = new Node( 50, 20, 120, 80, "left\r\ntop", addflow );
				node.TextPosition = TextPosition.LeftTop;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 250, 20, 120, 80, "center\r\ntop", addflow );
				node.TextPosition = TextPosition.CenterTop;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 450, 20, 120, 80, "right\r\ntop", addflow );
				node.TextPosition = TextPosition.RightTop;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 50, 120, 120, 80, "left\r\nmiddle", addflow );
				node.TextPosition = TextPosition.LeftMiddle;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 250, 120, 120, 80, "center\r\nmiddle", addflow );
				node.TextPosition = TextPosition.CenterMiddle;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 450, 120, 120, 80, "right\r\nmiddle", addflow );
				node.TextPosition = TextPosition.RightMiddle;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 50, 220, 120, 80, "left\r\nbottom", addflow );
				node.TextPosition = TextPosition.LeftBottom;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 250, 220, 120, 80, "center\r\nbottom", addflow );
				node.TextPosition = TextPosition.CenterBottom;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 450, 220, 120, 80, "right\r\nbottom", addflow );
				node.TextPosition = TextPosition.RightBottom;
				addflow.AddNode( node );
			}
		}

		/// <summary>
		/// Constructs a node for the given box and text, adds it to the diagram and returns it so
		/// the caller can set further properties such as TextPosition.
		/// </summary>
		Node AddNode( AddFlow addflow, float left, float top, float width, float height, string text )
		{
			Node node = new Node( left, top, width, height, text, addflow );
			addflow.AddNode( node );
			return node;
		}
	}
}

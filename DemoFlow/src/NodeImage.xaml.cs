/*
 * Fills the page's AddFlow diagram with a three by three grid of identical rectangular nodes, each
 * showing the same mail image at a different one of the nine ImagePosition anchors. The
 * constructor only hooks Loaded, and the handler passes the addflow control declared in XAML to
 * CreateDiagram. CreateDiagram sets the NodeModel defaults first and then creates and adds the
 * nodes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class NodeImage : Page
	{
		public NodeImage()
		{
			InitializeComponent();
			// The diagram is built when Loaded fires rather than here; the addflow field it uses
			// is created by InitializeComponent.
			this.Loaded += NodeImage_Loaded;
		}

		void NodeImage_Loaded(object sender, RoutedEventArgs e)
		{
			this.CreateDiagram( this.addflow );
		}

		void CreateDiagram( Norritia.WPF.Flow.AddFlow addflow )
		{
			// Modify the node model attributes to have nodes with a rectangular shape
			addflow.NodeModel.Geometry = new RectangleGeometry( new Rect( 0, 0, 1, 1 )  );
			addflow.NodeModel.Stroke = Brushes.Blue;
			addflow.NodeModel.Fill = Brushes.LightYellow;
			addflow.NodeModel.Foreground = Brushes.Navy;
			addflow.NodeModel.StrokeThickness = 2;
			addflow.NodeModel.FontSize = 11;
			// These model defaults are all assigned before the first Node below is constructed.
			addflow.NodeModel.ImageMargin = new Thickness( 10, 10, 10, 10 );

			// Only the Source of this Image is used: one BitmapImage is loaded once and that same
			// instance is assigned to all nine nodes.
			Image img = new Image();
			// Set the image source to a pack uri
			img.Source = new BitmapImage( new Uri( @"pack://application:,,,/Images/mail.png" ) );

			// Create nodes
			{
				// Nodes are 120 by 80, placed at x 50, 250, 450 and y 20, 120, 220, which leaves
				// an 80-unit horizontal gap and a 20-unit vertical gap; the null argument is the
				// text, so these nodes show only the image.
				Node node = new Node( 50, 20, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.LeftTop;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 250, 20, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.CenterTop;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 450, 20, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.RightTop;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 50, 120, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.LeftMiddle;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 250, 120, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.CenterMiddle;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 450, 120, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.RightMiddle;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 50, 220, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.LeftBottom;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 250, 220, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.CenterBottom;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
			{
				Node node = new Node( 450, 220, 120, 80, null, addflow );
				node.ImagePosition = ImagePosition.RightBottom;
				node.Image = img.Source;
				addflow.AddNode( node );
			}
		}
	}
}

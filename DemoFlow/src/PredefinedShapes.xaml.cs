/*
 * Creates one node per NodeShapeStyle value, labeled with the value's name and given the matching
 * predefined geometry, laid out seven to a row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Norritia.WPF.Flow;
using Norritia.WPF.Geometries;

namespace DemoFlow
{
	public partial class PredefinedShapes : Page
	{
		public PredefinedShapes()
		{
			InitializeComponent();
			this.Loaded += PredefinedShapes_Loaded;
		}

		void PredefinedShapes_Loaded( object sender, RoutedEventArgs e )
		{
			this.CreateDiagram( this.addflow );
		}

		void CreateDiagram( Norritia.WPF.Flow.AddFlow addflow )
		{
			// Modify the node model attributes
			addflow.NodeModel.Fill = Brushes.LightGoldenrodYellow;
			addflow.NodeModel.Foreground = Brushes.Navy;
			addflow.NodeModel.FontSize = 10;
			addflow.NodeModel.FontUnderline = true;

			// Create nodes
			int count = 0;
			foreach( NodeShapeStyle shape in Enum.GetValues( typeof( NodeShapeStyle ) ) )
			{
				// The column is count modulo 7 and the row is count divided by 7; for count 9 that
				// gives left 10 + 120*2 = 250 and top 20 + 100*1 = 120.
				float left = 10 + 120 * ( count % 7 );
				float top = 20 + 100 * ( count / 7 );
				Node node = new Node( left, top, 100, 80, shape.ToString(), addflow.NodeModel );
				node.Geometry = PredefinedGeometry.GetNodeGeometry( shape );
				addflow.AddNode( node );
				++count;
			}
		}
	}
}

/*
 * Demonstrates the predefined arrow styles: fourteen node pairs are laid out in two blocks, and
 * each pair is joined by a link labeled with a style name whose destination arrow comes from
 * PredefinedGeometry. CreateDiagram adds the nodes through the AddNode helper and reads them back
 * from addflow.Items as an array. It then sets the LinkModel defaults and builds the links with
 * the AddLink helper, so each pairing depends on a node's index in that array.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Norritia.WPF.Flow;
using Norritia.WPF.Geometries;

namespace DemoFlow
{
	public partial class PredefinedArrows : Page
	{
		public PredefinedArrows()
		{
			InitializeComponent();
			this.Loaded += PredefinedArrows_Loaded;
		}

		void PredefinedArrows_Loaded( object sender, RoutedEventArgs e )
		{
			this.CreateDiagram( this.addflow );
		}

		void CreateDiagram( Norritia.WPF.Flow.AddFlow addflow )
		{
			// Create nodes
			AddNode( addflow, 50, 20, 40, 40 );
			AddNode( addflow, 250, 20, 40, 40 );
			AddNode( addflow, 50, 70, 40, 40 );
			AddNode( addflow, 250, 70, 40, 40 );
			AddNode( addflow, 50, 120, 40, 40 );
			AddNode( addflow, 250, 120, 40, 40 );
			AddNode( addflow, 50, 170, 40, 40 );
			AddNode( addflow, 250, 170, 40, 40 );
			AddNode( addflow, 50, 220, 40, 40 );
			AddNode( addflow, 250, 220, 40, 40 );
			AddNode( addflow, 50, 270, 40, 40 );
			AddNode( addflow, 250, 270, 40, 40 );
			AddNode( addflow, 50, 320, 40, 40 );
			AddNode( addflow, 250, 320, 40, 40 );
			AddNode( addflow, 300, 20, 40, 40 );
			AddNode( addflow, 500, 20, 40, 40 );
			AddNode( addflow, 300, 70, 40, 40 );
			AddNode( addflow, 500, 70, 40, 40 );
			AddNode( addflow, 300, 120, 40, 40 );
			AddNode( addflow, 500, 120, 40, 40 );
			AddNode( addflow, 300, 170, 40, 40 );
			AddNode( addflow, 500, 170, 40, 40 );
			AddNode( addflow, 300, 220, 40, 40 );
			AddNode( addflow, 500, 220, 40, 40 );
			AddNode( addflow, 300, 270, 40, 40 );
			AddNode( addflow, 500, 270, 40, 40 );
			AddNode( addflow, 300, 320, 40, 40 );
			AddNode( addflow, 500, 320, 40, 40 );
			// The links below index this array in pairs 2k and 2k+1, which matches the call order
			// above only if Items lists nodes in the order they were added; inserting or removing
			// a call shifts every later pairing, and all 28 entries are needed to reach index 27.
			Node[] nodes = addflow.Items.OfType<Node>().ToArray();

			// Modify the link model attributes
			addflow.LinkModel.FontStyle = FontStyles.Italic;
			// These link defaults are assigned before the first Link is constructed.
			addflow.LinkModel.Fill = Brushes.Yellow;

			// Create links
			{
				Link link = this.AddLink( addflow, nodes[ 0 ], nodes[ 1 ], "Arrow" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.Arrow, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 2 ], nodes[ 3 ], "Arrow2" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.Arrow2, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 4 ], nodes[ 5 ], "Circle" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.Circle, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 6 ], nodes[ 7 ], "Fork" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.Fork, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 8 ], nodes[ 9 ], "ClosedFork" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.ClosedFork, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 10 ], nodes[ 11 ], "Losange" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.Losange, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 12 ], nodes[ 13 ], "Many" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.Many, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 14 ], nodes[ 15 ], "ManyOptional" );
				// ManyOptional and OneOptional are the only styles given 16 rather than 8 as the
				// first size argument.
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.ManyOptional, 16, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 16 ], nodes[ 17 ], "One" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.One, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 18 ], nodes[ 19 ], "OneOptional" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.OneOptional, 16, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 20 ], nodes[ 21 ], "OneOrMany" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.OneOrMany, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 22 ], nodes[ 23 ], "OpenedArrow" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.OpenedArrow, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 24 ], nodes[ 25 ], "HalfArrow" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.HalfArrow, 8, 8 );
			}
			{
				Link link = this.AddLink( addflow, nodes[ 26 ], nodes[ 27 ], "OpenedHalfArrow" );
				link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry( LinkArrowStyle.OpenedHalfArrow, 8, 8 );
			}

		}

		/// <summary>
		/// Wraps construction and AddNode in one call; CreateDiagram ignores the returned node and
		/// gets its nodes from addflow.Items instead.
		/// </summary>
		Node AddNode( AddFlow addflow, float left, float top, float width, float height )
		{
			Node node = new Node( left, top, width, height, null, addflow );
			addflow.AddNode( node );
			return node;
		}

		/// <summary>
		/// Uses the Link constructor without pin indices; the text becomes the link's label, which
		/// here is the arrow style name.
		/// </summary>
		Link AddLink( AddFlow addflow, Node org, Node dst, string text )
		{
			Link link = new Link( org, dst, text, addflow );
			addflow.AddLink( link );
			return link;
		}
	}
}

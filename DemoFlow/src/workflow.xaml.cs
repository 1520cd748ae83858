/*
 * Builds an order-processing workflow diagram when the page loads and puts a glow on the first
 * selected item. While the user drags, stretched links and resized nodes are shown in red. The
 * handlers that watch IsStretching and IsResizing are attached on Loaded and detached on Unloaded.
 * Each handler saves an item's stroke when the flag turns on and puts it back when the flag turns
 * off, so it relies on getting the on change before the off change. CreateDiagram sets NodeModel
 * and LinkModel defaults before adding items, then changes them again before adding the people and
 * their links. DiagramPaginator merges the diagram's drawings into one and cuts it into a grid of
 * printed pages inside fixed margins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Norritia.WPF.Flow;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using Norritia.WPF.Geometries;

namespace DemoFlow
{
	public partial class WorkFlow : Page
	{
	    /// <summary>
	    /// One effect instance is shared by every node it is assigned to.
	    /// </summary>
	    DropShadowEffect shadowEffect;
		/// <summary>
		/// Value-change notifications for IsStretching and IsResizing. The descriptors keep a
		/// watched control alive, so the handlers are attached only while the page is loaded.
		/// </summary>
		DependencyPropertyDescriptor stretchingDescriptor, resizingDescriptor;
		/// <summary>
		/// The strokes that the items being stretched or resized had before they turned red.
		/// </summary>
		Brush linkStroke;
		/// <summary>
		/// Keyed by node so that each resized node gets its own stroke back. An entry is
		/// overwritten each time resizing starts.
		/// </summary>
		Dictionary<Node, Brush> nodeStrokes = new Dictionary<Node, Brush> ();

		public WorkFlow()
		{
			InitializeComponent();

		    shadowEffect = new DropShadowEffect ();
		    shadowEffect.Color = Colors.LightBlue;
		    shadowEffect.ShadowDepth = 8;
		    shadowEffect.Direction = -45;
			
			stretchingDescriptor = DependencyPropertyDescriptor.FromProperty (AddFlow.IsStretchingProperty, typeof (AddFlow));
			resizingDescriptor = DependencyPropertyDescriptor.FromProperty (AddFlow.IsResizingProperty, typeof (AddFlow));
		    
		    Loaded += WorkFlow_Loaded;
		    Unloaded += WorkFlow_Unloaded;
		}

		void WorkFlow_Loaded (object sender, RoutedEventArgs e)
		{
			// FromProperty can return null, so each descriptor is checked before it is used, here
			// and on Unloaded.
			if (stretchingDescriptor != null) 
				stretchingDescriptor.AddValueChanged (addflow, IsStretchingChanged);
			if (resizingDescriptor != null) 
				resizingDescriptor.AddValueChanged (addflow, IsResizingChanged);
			CreateDiagram (addflow);
		}

		void WorkFlow_Unloaded (object sender, RoutedEventArgs e)
		{
			if (stretchingDescriptor != null) 
				stretchingDescriptor.RemoveValueChanged (addflow, IsStretchingChanged);
			if (resizingDescriptor != null) 
				resizingDescriptor.RemoveValueChanged (addflow, IsResizingChanged);
		}
		
		/// <summary>
		/// Shows the first selected link in red while it is stretched, and gives it back its own
		/// stroke when stretching ends.
		/// </summary>
		void IsStretchingChanged (object sender, EventArgs args)
		{
			AddFlow af = sender as AddFlow;
			// Only the first selected item is considered, and nothing changes unless it is a link.
			if (af.SelectedItems.Count > 0)
			{
				Link link = af.SelectedItems[0] as Link;
				if (link != null) {
					// The stroke must be saved before it is overwritten with red. When stretching
					// ends, the saved stroke is restored from the single linkStroke field.
					if (af.IsStretching)
						linkStroke = link.Stroke;
					link.Stroke = af.IsStretching ? Brushes.Red : linkStroke;
				}
			}
		}

		/// <summary>
		/// Shows every selected node in red while it is resized, and gives each its own stroke back
		/// when resizing ends.
		/// </summary>
		void IsResizingChanged (object sender, EventArgs args)
		{
			AddFlow af = sender as AddFlow;
			// Copies the selected nodes so the loop does not depend on the live selection.
			Node[] nodes = af.SelectedItems.OfType<Node>().ToArray ();
			foreach (Node node in nodes) {
				if (af.IsResizing)
					nodeStrokes[node] = node.Stroke;
				// When resizing ends, the lookup needs the entry that was made for this node when
				// resizing began.
				node.Stroke = af.IsResizing ? Brushes.Red : nodeStrokes[node];
			}
		}
		
		Item selectedItem;
		void addflow_SelectionChanged (object sender, Norritia.WPF.Flow.SelectionChangedEventArgs e)
		{
			if (selectedItem != null) {
				MainWindow.RemoveGlow (selectedItem);
				// Puts back the effect saved in Tag when the item was selected. If no local Tag
				// was set, ReadLocalValue returns UnsetValue and the cast gives null, which clears
				// the effect.
				Effect effect = selectedItem.ReadLocalValue (FrameworkElement.TagProperty) as Effect;
				selectedItem.Visual.Effect = effect;
			}
			if (addflow.SelectedItems.Count > 0) {
				selectedItem = addflow.SelectedItems[0];
				// Saves the current effect, such as the drop shadow, so that it can be restored
				// once the item is deselected.
				selectedItem.SetValue (FrameworkElement.TagProperty, selectedItem.Visual.Effect);
				MainWindow.AddGlow (selectedItem, 6, Colors.Navy);
			}
			else
				selectedItem = null;
		}
		
		void CreateDiagram (AddFlow addflow)
		{		
			Image mailIcon = new Image ();
			// Pack URIs load these icons from the application's Images resources.
			mailIcon.Source = new BitmapImage (new Uri ("pack://application:,,,/Images/mail.png"));
			Image phoneIcon = new Image ();
			phoneIcon.Source = new BitmapImage (new Uri ("pack://application:,,,/Images/phone.png"));
			Image archiveIcon = new Image ();
			archiveIcon.Source = new BitmapImage (new Uri ("pack://application:,,,/Images/disc.png"));
						
			// Model values set here apply to the nodes and links created after this point.
			addflow.NodeModel.Foreground = Brushes.Navy;
			addflow.NodeModel.TextMargin = new Thickness (5);
			addflow.NodeModel.ImageMargin = new Thickness (5);

			addflow.LinkModel.RoundedCornerSize = 10;
			addflow.LinkModel.Stroke = Brushes.DarkGreen;
			// Two open strokes meet at (8,4) to draw a V-shaped arrowhead. The midpoint marker
			// below is a closed triangle.
			addflow.LinkModel.ArrowGeometryDst = Geometry.Parse ("M8,4 0,0 M8,4 0,8");
			addflow.LinkModel.ArrowGeometryMid = Geometry.Parse ("M0,0 4,2 0,4 Z");
			addflow.LinkModel.TextPlacementMode = TextPlacementMode.MiddleLine;
			
			// The arguments are left, top, width, height and text.
			Node node = new Node (70, 4, 87, 64, "Order Entry", addflow);
			node.Fill = Brushes.LightYellow;
			node.TextPosition = TextPosition.RightMiddle;
			node.ImagePosition = ImagePosition.LeftMiddle;
			node.Image = phoneIcon.Source;
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
			
			node = new Node (98, 105, 30, 30, "and", addflow);
			node.Fill = Brushes.White; 						 
			addflow.AddNode (node);
			
			node = new Node (95, 321, 28, 32, "and", addflow);
			node.Fill = Brushes.White; 						 
			addflow.AddNode (node);
		
			node = new Node (7, 219, 74, 35, "Inventory Check", addflow);
			node.Fill = Brushes.Gold;						 
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
					
			node = new Node (138, 180, 85, 31, "Compile Reference", addflow);
 			node.Fill = Brushes.Gold;						 
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
						
			node = new Node (138, 264, 85, 29, "Evaluate Reference", addflow);
			node.Fill = Brushes.Gold;						 
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
					
			node = new Node (164, 320, 32, 32, "or", addflow);
			// The path joins (0,20), (30,0), (60,20) and (30,40) into a 60 by 40 diamond for the
			// "or" gateway.
			node.Geometry = Geometry.Parse ("M 0,20 L 30 0 L 60,20 L 30,40 Z");
			node.Fill = Brushes.LightSkyBlue;
			addflow.AddNode (node);				
				
			node = new Node (92, 426, 32, 32, "or", addflow);
			node.Geometry = Geometry.Parse ("M 0,20 L 30 0 L 60,20 L 30,40 Z");
			node.Fill = Brushes.LightSkyBlue;
			addflow.AddNode (node);				
	
			node = new Node (70, 375, 77, 35, "Order Evaluation", addflow);
			node.Fill = Brushes.Gold;						 
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
			
			node = new Node (2, 485, 100, 50, "Letter of regret", addflow);
			node.Fill = Brushes.Gold;						 
			node.Visual.Effect = shadowEffect;
			node.TextPosition = TextPosition.RightMiddle;
			node.ImagePosition = ImagePosition.LeftMiddle;
			node.Image = mailIcon.Source;
			addflow.AddNode (node);
									
			node = new Node (134, 495, 79, 26, "Billing", addflow);
			node.Fill = Brushes.Gold;						 
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
						
			node = new Node (135, 554, 78, 25, "Shipping", addflow);
			node.Fill = Brushes.Gold;						 
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
						
			node = new Node (92, 667, 74, 61, "Archive", addflow);
			node.Stroke = Brushes.DarkGreen;
			node.Fill = Brushes.LightYellow;
			node.TextMargin = new Thickness (5);
			node.TextPosition = TextPosition.RightMiddle;
			node.ImagePosition = ImagePosition.LeftMiddle;
			node.Image = archiveIcon.Source;
			node.Visual.Effect = shadowEffect;
			addflow.AddNode (node);
			
			// From here on the models give black, dashed rectangles to the people nodes added
			// below.
			addflow.NodeModel.Stroke = Brushes.Black;
			addflow.NodeModel.Geometry = new RectangleGeometry (new Rect (0, 0, 64, 64));
			addflow.NodeModel.DashStyle = DashStyles.Dash;
			
			node = new Node (10, 80, 70, 40, "Jane\r\nINVENTORY MANAGER", addflow);
			addflow.AddNode (node);

			node = new Node (200, 41, 72, 35, "Paul\r\nSECRETARY", addflow);
			addflow.AddNode (node);

			node = new Node (200, 376, 73, 32, "Lydia\r\nSECRETARY", addflow);
			addflow.AddNode (node);

			node = new Node (367, 518, 40, 36, "Bill", addflow);
			addflow.AddNode (node);

			node = new Node (7, 602, 63, 40, "Jack\r\nARCHIVER", addflow);
			addflow.AddNode (node);
			
			// In order of addition, the nodes are 0 Order Entry, 1 and 2 the two "and" nodes, 3
			// Inventory Check, 4 Compile Reference, 5 Evaluate Reference, 6 and 7 the two "or"
			// nodes, 8 Order Evaluation, 9 Letter of regret, 10 Billing, 11 Shipping, 12 Archive,
			// and 13 to 17 Jane, Paul, Lydia, Bill and Jack.
			Node[] nodes = addflow.Items.OfType<Node>().ToArray ();

			// Order Entry			
			Link link = AddLink (addflow, nodes[0], nodes[1]);
			
			// AddPoint adds a bend so the link goes around the left side instead of taking a
			// straight line.
			link = AddLink (addflow, nodes[1], nodes[3]);
			link.AddPoint (new Point (53, 142));
	
			link = AddLink (addflow, nodes[4], nodes[5]);
			
			link = AddLink (addflow, nodes[3], nodes[2]);
			link.AddPoint (new Point (53, 336));
			
			link = AddLink (addflow, nodes[5], nodes[6]);

			// The "Yes" branch of the first gateway leads to the lower "and". The "No" branch
			// further down loops back to Compile Reference through two bends at x = 268.
			link = AddLink (addflow, nodes[6], nodes[2], "Yes");

			link = AddLink (addflow, nodes[2], nodes[8]);

			// Order evaluation
			link = AddLink (addflow, nodes[8], nodes[7]);

			// Order evaluation Reject
			link = AddLink (addflow, nodes[7], nodes[9], "Reject");
			// Both outcomes leave through bends at y = 453, which sends Reject to the left and
			// Accept to the right.
			link.AddPoint (new Point (51, 453));

			// Order evaluation Accept
			link = AddLink (addflow, nodes[7], nodes[10], "Accept");
			link.AddPoint (new Point (173, 453));

			link = AddLink (addflow, nodes[10], nodes[11]);

			link = AddLink (addflow, nodes[11], nodes[12]);
			// Sets this link's stroke directly. The model stroke set earlier is also dark green.
			link.Stroke = Brushes.DarkGreen;

			link = AddLink (addflow, nodes[9], nodes[12]);
			link.Stroke = Brushes.DarkGreen;

			link = AddLink (addflow, nodes[1], nodes[4]);
			link.AddPoint (new Point (180, 141));

			link = AddLink (addflow, nodes[6], nodes[4], "No");
			link.AddPoint (new Point(268, 336));
			link.AddPoint (new Point(268, 195));
			
			// These dashed, black polylines with circle ends are used for the links from people to
			// tasks.
			addflow.LinkModel.Stroke = Brushes.Black;
			addflow.LinkModel.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry (LinkArrowStyle.Circle, 4, 4);
			addflow.LinkModel.LineStyle = LineStyle.Polyline;
			addflow.LinkModel.DashStyle = DashStyles.Dash;
			
			// Jane
			link = AddLink (addflow, nodes[13], nodes[0]);
			
			// Paul
			link = AddLink (addflow, nodes[14], nodes[4]);

			link = AddLink (addflow, nodes[14], nodes[5]);
			// A new polyline link has its two ends only, so the bends are added, in order.
			link.AddPoint (new Point (301, 171));
			link.AddPoint (new Point (280, 200));

			// Jane
			link = AddLink (addflow, nodes[13], nodes[3]);
			link.AddPoint (new Point (5, 164));

			// Lydia
			link = AddLink (addflow, nodes[15], nodes[8]);

			link = AddLink (addflow, nodes[16], nodes[10]);

			link = AddLink (addflow, nodes[16], nodes[11]);

			link = AddLink (addflow, nodes[17], nodes[9]);

			link = AddLink (addflow, nodes[17], nodes[12]);
		}
		
		Link AddLink (AddFlow addflow, Node org, Node dst)
		{
			Link link = new Link (org, dst, null, addflow);
			addflow.AddLink (link);
			return link;
		}
		
		Link AddLink (AddFlow addflow, Node org, Node dst, string text)
		{
			Link link = new Link (org, dst, text, addflow);
			addflow.AddLink (link);
			return link;
		}
	}
	
	class DiagramPaginator : DocumentPaginator
	{
		/// <summary>
		/// twoMargins is twice margin and is subtracted from each page dimension to get the
		/// printable frame.
		/// </summary>
		const double margin = 56.69291338582677;
		const double twoMargins = 113.38582677165354;
		
	    Drawing drawing;
	    /// <summary>
	    /// The printable area in page coordinates, starting at (margin, margin).
	    /// </summary>
	    Rect rcFrame;
		/// <summary>
		/// The top-left corner of the diagram's extent, where the first page starts.
		/// </summary>
		Point origin;
		int pageCountX, pageCountY;

		public DiagramPaginator (AddFlow addflow, double pageWidth, double pageHeight)
		{
			DrawingVisual dv = new DrawingVisual ();
			DrawingContext dc = dv.RenderOpen ();
			// Only the top-level child visuals and their direct children are merged into the
			// drawing that gets printed.
			foreach (DrawingVisual visual in addflow.Visual.Children) {
				dc.DrawDrawing (visual.Drawing);
				foreach (DrawingVisual child in visual.Children)
					dc.DrawDrawing (child.Drawing);
			}
			dc.Close ();
			
			Rect rc = new Rect (addflow.Origin, addflow.Extent);            
			// For example, a page width of 816 with a margin of about 56.7 leaves a frame about
			// 702.9 wide.
			rcFrame = new Rect (margin, margin, pageWidth - twoMargins, pageHeight - twoMargins);
			
			// The pages start at the extent's top-left corner, which can be negative. Truncates
			// and adds one. For example, a width of 1500 with a frame of 680 gives 3 columns. An
			// exact multiple still adds a spare column.
			origin = rc.TopLeft;
			pageCountX = (int) (rc.Width / rcFrame.Width) + 1;
			pageCountY = (int) (rc.Height / rcFrame.Height) + 1;
			PageSize = new Size (pageWidth, pageHeight);
			drawing = dv.Drawing;
		}

	    public override DocumentPage GetPage (int pageNumber)
		{
			// Pages run across each row first. With 3 columns, page 4 gives x = 1 and y = 1.
			int x = pageNumber % pageCountX;
			int y = pageNumber / pageCountX;
			
			// The diagram region for this page, measured from the extent's top-left corner in
			// steps of the frame size.
			Rect rcOrg = new Rect (origin.X + x * rcFrame.Width, origin.Y + y * rcFrame.Height, rcFrame.Width, rcFrame.Height);
			
			DrawingVisual dv = new DrawingVisual ();
			DrawingContext dc = dv.RenderOpen ();
			// The frame border is drawn before the transform, so it stays in page coordinates.
			dc.DrawRectangle (null, new Pen (Brushes.Black, 0.1), rcFrame);
			// Shifts the diagram so that the top-left corner of rcOrg lands on (margin, margin).
			// The clip is pushed after the transform, so rcOrg is given in diagram coordinates and
			// anything outside this page's region is cut off.
			dc.PushTransform (new TranslateTransform (margin - rcOrg.X, margin - rcOrg.Y));
			dc.PushClip (new RectangleGeometry (rcOrg));
			dc.DrawDrawing (drawing);
			dc.Close ();
			// The frame serves as both the bleed box and the content box.
			return new DocumentPage (dv, PageSize, rcFrame, rcFrame);
		}

	    public override bool IsPageCountValid
		{
			// The page count is fixed in the constructor, so it is always final.
			get { return true; }
		}

	    public override int PageCount
		{
			// For example, 3 columns and 2 rows give 6 pages.
			get { return pageCountY * pageCountX; }
		}

	    public override Size PageSize { get; set; }
		/// <summary>
		/// The paginator has no source document.
		/// </summary>
		public override IDocumentPaginatorSource Source { get { return null; } }
	}
}

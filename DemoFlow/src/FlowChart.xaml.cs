/*
 * Builds a sample flowchart on the page's AddFlow control and lets the user add shapes by dropping
 * XAML text onto it. The constructor wires two things: a NodeCreated handler that gives nodes a
 * drop shadow, and a Loaded handler that runs CreateDiagram once the page is loaded. CreateDiagram
 * first sets the control-wide pin, node-model and link-model defaults, then adds nodes, links and
 * a caption inside one BeginUpdate/EndUpdate block. The drop handler turns a dropped Path into a
 * new selected node, snapping its position with AdjustGrid when grid snapping is on.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Markup;
using Norritia.WPF.Flow;

namespace DemoFlow {
	public partial class FlowChart : Page {

		/// <summary>
		/// Unlike Genealogy, the diagram is not built here but in the Loaded handler, so
		/// CreateDiagram runs only after the page is loaded.
		/// </summary>
		public FlowChart() {
			InitializeComponent();
			// Mouse selection is set to the Node mode here, before any diagram content exists.
			addflow.MouseSelection = Norritia.WPF.Flow.MouseSelection.Node;
			// Registering for the event
			addflow.NodeCreated += new AddFlow.NodeCreatedEventHandler(addflow_NodeCreated);
			// Register the Loaded event
			this.Loaded += (s, e)=> CreateDiagram(addflow);
		}

		/// <summary>
		/// Gives each node that raises NodeCreated a navy drop shadow; a Direction of 45 degrees
		/// casts the shadow toward the upper right.
		/// </summary>
		void addflow_NodeCreated(object sender, NodeCreatedEventArgs e) {
			DropShadowEffect dropShadow = new DropShadowEffect();
			dropShadow.Color = Colors.Navy;
			dropShadow.Direction = 45;
			e.Node.Visual.Effect = dropShadow;
		}

		/// <summary>
		/// Only string drag data is read; if it parses to a Path shape, a node taking that Path's
		/// geometry, fill and stroke is placed at the drop point.
		/// </summary>
		void addflow_OnDrop(object sender, DragEventArgs e) {
			base.OnDrop(e);
			string xaml = e.Data.GetData(typeof(string)) as string;
			// A non-string or empty payload leaves the event unhandled; a string that parses to
			// something other than a Path is still marked handled but adds nothing.
			if (xaml != null && !String.IsNullOrEmpty(xaml)) {
				XmlReader xmlReader = XmlReader.Create(new StringReader(xaml));
				// The payload can come from another application, so it is read with WPF's restricted reader.
				System.Windows.Shapes.Path path = XamlReader.Load(xmlReader, true) as System.Windows.Shapes.Path;
				if(path != null) {
					// The position is taken relative to the AddFlow control, so it is in diagram
					// coordinates rather than page coordinates.
					Point pos = e.GetPosition(addflow);
					if(addflow.GridSnap) {
						pos = AdjustGrid(pos);
					}
					// The new node is four grid cells square, e.g. a 20x20 grid gives an 80x80
					// node, and it has empty text.
					Node node = new Node(pos.X, pos.Y, 4 * addflow.GridSize.Width, 4 * addflow.GridSize.Height, "", addflow);
					addflow.AddNode(node);
					if(node != null && node.IsSelectable) {
						node.Geometry = path.Data;
						node.Fill = path.Fill;
						node.Stroke = path.Stroke;
						// Clearing the selection first leaves the dropped node as the only
						// selected item.
						addflow.UnselectAll();
						node.IsSelected = true;
					}
				}
				e.Handled = true;
			}
		}

		// Create the flowchart
		private void CreateDiagram(AddFlow addflow) {
			// Each of these four XAML strings describes a diagonal gradient from white at the top
			// left to one colour at the bottom right; each node below parses its own brush object
			// from one of them.
			string yellowBrushXaml = "<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' StartPoint='0,0' EndPoint='1,1'>" +
			"<LinearGradientBrush.GradientStops>" +
			"<GradientStop Color='White' Offset='0' />" +
			"<GradientStop Color='Yellow' Offset='1' />" +
			"</LinearGradientBrush.GradientStops>" +
			"</LinearGradientBrush>";
			string orangeBrushXaml = "<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' StartPoint='0,0' EndPoint='1,1'>" +
			"<LinearGradientBrush.GradientStops>" +
			"<GradientStop Color='White' Offset='0' />" +
			"<GradientStop Color='Orange' Offset='1' />" +
			"</LinearGradientBrush.GradientStops>" +
			"</LinearGradientBrush>";
			string grayBrushXaml = "<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' StartPoint='0,0' EndPoint='1,1'>" +
			"<LinearGradientBrush.GradientStops>" +
			"<GradientStop Color='White' Offset='0' />" +
			"<GradientStop Color='Gray' Offset='1' />" +
			"</LinearGradientBrush.GradientStops>" +
			"</LinearGradientBrush>";
			string greenBrushXaml = "<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' StartPoint='0,0' EndPoint='1,1'>" +
			"<LinearGradientBrush.GradientStops>" +
			"<GradientStop Color='White' Offset='0' />" +
			"<GradientStop Color='Green' Offset='1' />" +
			"</LinearGradientBrush.GradientStops>" +
			"</LinearGradientBrush>";

			addflow.PinSize = 14;
			addflow.PinFill = Brushes.SteelBlue;
			addflow.PinStroke = Brushes.SteelBlue;
			addflow.NodeModel.Foreground = Brushes.Navy;
			addflow.NodeModel.TextMargin = new Thickness(5);
			// Read as percentages of the node box, these four pins sit at the middles of the left,
			// top, right and bottom edges, so pin indexes 0 to 3 in the AddLink calls mean left,
			// top, right and bottom.
			addflow.NodeModel.PinsLayout = new PointCollection() { 
				new Point(0,50), new Point(50,0),
				new Point(100,50), new Point(50,100)
			};

			// Links with rounded corners and a custom arrow
			addflow.LinkModel.RoundedCornerSize = 6;
			// The destination arrowhead is a small closed path about 12 units long that replaces
			// the default arrow for every link.
			addflow.LinkModel.ArrowGeometryDst = Geometry.Parse("M3,4L0,0 12,4 0,8z");
			addflow.LinkModel.LineStyle = LineStyle.HVH;
			// Display the text on the link, oriented by the angle of the link
			addflow.LinkModel.TextPlacementMode = TextPlacementMode.MiddleSegment;
			addflow.LinkModel.IsOrientedText = true;
			addflow.LinkModel.BackMode = BackMode.Opaque;

			// Every node, link and the caption are added between this call and the matching
			// EndUpdate, so the two calls must stay paired.
			addflow.BeginUpdate();

			Node node1 = new Node(100, 20, 180, 60, "Timer1:\r\ncalled(every)\r\n2 seconds)", addflow);
			node1.Geometry = Geometry.Parse("M 50,0 V 40 M 10,0 V 40 M 0 0 H 60 V 40 H 0 Z");
			node1.Fill = XamlReader.Load(XmlReader.Create(new StringReader(orangeBrushXaml))) as Brush;
			addflow.AddNode(node1);

			Node node2 = new Node(120, 120, 140, 60, "Timer1\r\n= true ?", addflow);
			node2.Geometry = Geometry.Parse("M 0,20 L 30 0 L 60,20 L 30,40 Z");
			node2.Fill = XamlReader.Load(XmlReader.Create(new StringReader(yellowBrushXaml))) as Brush;
			addflow.AddNode(node2);

			Node node3 = new Node(100, 220, 180, 80, "Check if a\r\nprevious(encoding)\r\nsession failed", addflow);
			node3.Geometry = Geometry.Parse("M 0,20 L 30 0 L 60,20 L 30,40 Z");
			node3.Fill = XamlReader.Load(XmlReader.Create(new StringReader(yellowBrushXaml))) as Brush;
			addflow.AddNode(node3);

			Node node4 = new Node(100, 360, 180, 80, "Check if newly\r\nupdated files", addflow);
			node4.Geometry = Geometry.Parse("M 0,20 L 30 0 L 60,20 L 30,40 Z");
			node4.Fill = XamlReader.Load(XmlReader.Create(new StringReader(yellowBrushXaml))) as Brush;
			addflow.AddNode(node4);

			Node node5 = new Node(100, 480, 180, 80, 
				"",
				addflow);
			node5.Text = "Encoding\r\nStep1\r\n...\r\nStep5";
			node5.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));
			node5.Fill = XamlReader.Load(XmlReader.Create(new StringReader(greenBrushXaml))) as Brush;
			addflow.AddNode(node5);

			Node node6 = new Node(400, 160, 140, 60, "Exit Timer1", addflow);
			node6.Geometry = Geometry.Parse("M 20,40 A 20,20 0 0 1 20,0 H 40 A 20,20 0 0 1 40,40 Z");
			node6.Fill = XamlReader.Load(XmlReader.Create(new StringReader(grayBrushXaml))) as Brush;
			addflow.AddNode(node6);

			Node node7 = new Node(400, 360, 140, 80, "Exit Timer1", addflow);
			node7.Geometry = Geometry.Parse("M 20,40 A 20,20 0 0 1 20,0 H 40 A 20,20 0 0 1 40,40 Z");
			node7.Fill = XamlReader.Load(XmlReader.Create(new StringReader(grayBrushXaml))) as Brush;
			addflow.AddNode(node7);

			Node nodeExit = new Node(120, 600, 140, 60, "Exit Timer1", addflow);
			nodeExit.Geometry = Geometry.Parse("M 20,40 A 20,20 0 0 1 20,0 H 40 A 20,20 0 0 1 40,40 Z");
			nodeExit.Fill = XamlReader.Load(XmlReader.Create(new StringReader(grayBrushXaml))) as Brush;
			addflow.AddNode(nodeExit);

			// Links with pins 3 to 1 run from the bottom of one node to the top of the next,
			// forming the vertical chain; links with pins 2 to 0 go from a right edge to the left
			// edge of a node placed to the right.
			AddLink(addflow, node1, node2, 3, 1, "");
			AddLink(addflow, node2, node3, 3, 1, "no");
			AddLink(addflow, node3, node4, 3, 1, "no");
			AddLink(addflow, node4, node5, 3, 1, "yes");
			AddLink(addflow, node5, nodeExit, 3, 1, "");
			AddLink(addflow, node2, node6, 2, 0, "yes");
			AddLink(addflow, node4, node7, 2, 0, "no");
			// This link leaves node3 and enters node5 on their left edges (pin 0). Its bend points
			// 1 and 2 are moved to x=20, left of the column at x=100. Their y values 260 and 520
			// are the vertical middles of node3 (220+80/2) and node5 (480+80/2), so the link runs
			// around the left side of node4.
			Link link1 = AddLink(addflow, node3, node5, 0, 0, "yes");
			link1.SetPoint(new Point(20, 260), 1);
			link1.SetPoint(new Point(20, 520), 2);

			// Add a caption
			Caption caption = new Caption(320, 20, 200, 20, "Encoding Application Flowchart", null, addflow);
			// A transparent stroke hides the caption's border so only its blue text shows.
			caption.Stroke = Brushes.Transparent;
			caption.Foreground = Brushes.Blue;
			addflow.AddCaption(caption);

			addflow.EndUpdate();
		}

		/// <summary>
		/// Returns the link it adds so the caller can still change it, as CreateDiagram does with
		/// link1's points.
		/// </summary>
		private Link AddLink(AddFlow addflow, Node org, Node dst, int pinOrgIndex, int pinDstIndex, string text) {
			Link link = new Link(org, dst, pinOrgIndex, pinDstIndex,text, addflow);
			addflow.AddLink(link);
			return link;
		}

		// Align with the grid
		internal Point AdjustGrid(Point pt) {
			// The cast to int drops the fractional part, so the result always has whole-number
			// coordinates.
			int x = (int)pt.X;
			int y = (int)pt.Y;
			Size gridSize = addflow.GridSize;
			if(gridSize.Width > 0) {
				// Each axis rounds to the nearest grid line: with a 20-wide grid, x=37 gives
				// xminus=17, which is not below 10, so x becomes 37+3=40; x=9 gives xminus=9, so x
				// becomes 0.
				int xminus = x % (int)gridSize.Width;
				if(xminus < gridSize.Width / 2)
					x = x - xminus;
				else
					x = x + ((int)gridSize.Width - xminus);
			}
			// A grid size of zero or less on an axis leaves that coordinate only truncated, not
			// snapped.
			if(gridSize.Height > 0) {
				int yminus = y % (int)gridSize.Height;
				if(yminus < gridSize.Height / 2)
					y = y - yminus;
				else
					y = y + ((int)gridSize.Height - yminus);
			}
			return new Point(x, y);
		}
	}
}

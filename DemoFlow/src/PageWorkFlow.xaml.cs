/*
 * Builds a fixed order-processing workflow diagram in the page's flow control and connects the
 * toolbar buttons and keyboard to that control's editing commands. The constructor loads the
 * markup, fills the diagram, and then hooks the Delete key. CreateDiagram adds every node first
 * and then every link. Links find their ends by position in the node list, so the order of AddNode
 * calls is part of the diagram's wiring. The style and default-content properties of the control
 * are changed between steps, and each change applies only to items created after it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Norritia.Silverlight.Arrows;
using Norritia.Silverlight.Flow;

namespace DemoFlow
{
	/// <summary>
	/// Demo of SL Flow Diagrammer : process example.
	/// </summary>
	public partial class PageWorkFlow : UserControl
	{
		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="PageWorkFlow"/> class.
		/// </summary>
		public PageWorkFlow()
		{
			InitializeComponent();
			CreateDiagram();
			// The key handler is attached only after the diagram exists, so the Delete key acts on
			// the finished diagram, in the same way as the Delete button.
			this.KeyDown += PageWorkFlow_KeyDown;
		}

		#endregion

		#region Private Methods

		void PageWorkFlow_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
			{
				addflow.Delete();
			}
		}

		// clear diagram
		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			addflow.Clear();
		}
		// delete selection
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			addflow.Delete();
		}
		// select all
		private void btnSelectAll_Click(object sender, RoutedEventArgs e)
		{
			addflow.SelectAll();
		}
		// undo last action
		private void btnUndo_Click(object sender, RoutedEventArgs e)
		{
			addflow.TaskManager.Undo();
		}
		// redo = undo last undo
		private void btnRedo_Click(object sender, RoutedEventArgs e)
		{
			addflow.TaskManager.Redo();
		}
		// change nodes mouse interaction in diagram
		private void comboBoxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged can fire while InitializeComponent is still running, before the
			// combo box field is set. Without this check that call would fail on null.
			if (comboBoxMode != null)
				addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
		}
		// print diagram
		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			Helpers.PrintDiagram(addflow, Name);
		}
		// switch bird-view display on and off
		private void checkBirdView_Click(object sender, RoutedEventArgs e)
		{
			if (checkBirdView.IsChecked.Value)
				addflow.BirdView.Show(900, 25);
			else
				addflow.BirdView.Hide();
		}

		// create diagram
		private void CreateDiagram()
		{
			// rectangle
			string xamlContentRectangle = "<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
					"Stretch='Fill' Fill='White' Stroke='Black' />";
			// triangle
			string xamlContentTriangle = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
					"Fill='LightSkyBlue' Stroke='Navy' Stretch='Fill' Points='0,20 30,0 60,20 30,40'/>";
			// These relative image URIs are created once and reused by the nodes that show an
			// icon.
			Uri phoneImageUri = new Uri("../Images/phone.png", UriKind.Relative);
			Uri mailImageUri = new Uri("../Images/mail.png", UriKind.Relative);
			Uri discImageUri = new Uri("../Images/disc.png", UriKind.Relative);

			// create task nodes
			Node node = addflow.AddNode(90, 20, 87, 45, "Order Entry", XamlReader.Load(xamlContentRectangle));
			node.ImageUri = phoneImageUri;
			// The text is moved to the bottom so it does not sit on top of the image.
			node.TextVerticalAlignment = VerticalAlignment.Bottom;
			node.IsSelectable = true;
			node.Style = Resources["nodeTask"] as Style;

			// create gateways
			node = addflow.AddNode(118, 105, 30, 30, "and");
			node = addflow.AddNode(115, 321, 28, 32, "and");

			// create project nodes
			node = addflow.AddNode(21, 219, 80, 35, "Inventory Check", XamlReader.Load(xamlContentRectangle));
			node.Style = Resources["nodeTask"] as Style;
			node = addflow.AddNode(151, 180, 99, 31, "Compile Reference", XamlReader.Load(xamlContentRectangle));
			node.Style = Resources["nodeTask"] as Style;
			node = addflow.AddNode(151, 264, 99, 29, "Evaluate Reference", XamlReader.Load(xamlContentRectangle));
			node.Style = Resources["nodeTask"] as Style;

			// create gateway nodes
			node = addflow.AddNode(184, 320, 32, 32, "or", XamlReader.Load(xamlContentTriangle));
			node = addflow.AddNode(112, 426, 32, 32, "or", XamlReader.Load(xamlContentTriangle));

			// create project nodes
			node = addflow.AddNode(78.5, 375, 100, 35, "Order Evaluation", XamlReader.Load(xamlContentRectangle));
			node.Style = Resources["nodeTask"] as Style;

			// create project nodes
			node = addflow.AddNode(22, 485, 100, 40, "Letter of regret", XamlReader.Load(xamlContentRectangle));
			node.ImageUri = mailImageUri;
			node.TextVerticalAlignment = VerticalAlignment.Bottom;
			node.Style = Resources["nodeTask"] as Style;
			node = addflow.AddNode(155, 495, 80, 25, "Billing", XamlReader.Load(xamlContentRectangle));
			node.Style = Resources["nodeTask"] as Style;
			node = addflow.AddNode(155, 560, 80, 25, "Shipping", XamlReader.Load(xamlContentRectangle));
			node.Style = Resources["nodeTask"] as Style;
			node = addflow.AddNode(112, 650, 75, 50, "Archive", XamlReader.Load(xamlContentRectangle));
			node.ImageUri = discImageUri;
			node.TextVerticalAlignment = VerticalAlignment.Bottom;
			node.Style = Resources["nodeTask"] as Style;

			// create role nodes
			addflow.NodeStyle = Resources["nodeRole"] as Style;
			node = addflow.AddNode(2, 80, 110, 40, "Jane\r\nINVENTORY MANAGER", XamlReader.Load(xamlContentRectangle));
			node = addflow.AddNode(220, 41, 72, 50, "Paul\r\nSECRETARY", XamlReader.Load(xamlContentRectangle));
			node = addflow.AddNode(270, 376, 73, 50, "Lydia\r\nSECRETARY", XamlReader.Load(xamlContentRectangle));
			node = addflow.AddNode(387, 518, 40, 36, "Bill", XamlReader.Load(xamlContentRectangle));
			node = addflow.AddNode(27, 580, 63, 40, "Jack\r\nARCHIVER", XamlReader.Load(xamlContentRectangle));

			// default xaml content for new nodes
			addflow.XamlNodeContent = xamlContentRectangle;

			// first create links
			Node[] nodes = addflow.Children.OfType<Node>().ToArray();
			// LinkStyle only affects links added after it is set, so every process link created
			// before the switch at 302 is a polyline.
			addflow.LinkStyle = Resources["linkPolyline"] as Style;
			Link link = addflow.AddLink(nodes[0], nodes[1]);
			link = addflow.AddLink(nodes[1], nodes[3]);
			// AddPoint inserts a bend, so this link turns at (73, 142) on its way from the gateway
			// to the inventory task.
			link.AddPoint(new Point(73, 142));
			link = addflow.AddLink(nodes[4], nodes[5]);
			link = addflow.AddLink(nodes[3], nodes[2]);
			link.AddPoint(new Point(73, 336));
			link = addflow.AddLink(nodes[5], nodes[6]);
			link = addflow.AddLink(nodes[6], nodes[2], "Yes");
			link = addflow.AddLink(nodes[2], nodes[8]);
			link = addflow.AddLink(nodes[8], nodes[7]);
			link = addflow.AddLink(nodes[7], nodes[9], "Reject");
			link.AddPoint(new Point(71, 453));
			link = addflow.AddLink(nodes[7], nodes[10], "Accept");
			link.AddPoint(new Point(193, 453));
			link = addflow.AddLink(nodes[10], nodes[11]);
			link = addflow.AddLink(nodes[11], nodes[12]);
			link.Stroke = new SolidColorBrush(Colors.Green); // customize
			link = addflow.AddLink(nodes[9], nodes[12]);
			link.Stroke = new SolidColorBrush(Colors.Green);// customize

			link = addflow.AddLink(nodes[1], nodes[4]);
			link.AddPoint(new Point(200, 141));
			link = addflow.AddLink(nodes[6], nodes[4], "No");
			// This link gets two bends, (288, 336) and then (288, 195), so it runs around the
			// right side and back up to the compile task.
			link.AddPoint(new Point(288, 336));
			link.AddPoint(new Point(288, 195));

			// now create roles link
			addflow.LinkStyle = Resources["linkBezier"] as Style;
			// Role links use the Bezier style. SetPoint moves the existing points at indices 1 and
			// 2 instead of adding new ones, which reshapes the curve without changing its ends.
			link = addflow.AddLink(nodes[13], nodes[0]);
			link.SetPoint(new Point(30, 50), 1);
			link.SetPoint(new Point(30, 20), 2);
			link = addflow.AddLink(nodes[14], nodes[4]);
			link = addflow.AddLink(nodes[14], nodes[5]);
			link.SetPoint(new Point(370, 140), 1);
			link.SetPoint(new Point(370, 270), 2);
			link = addflow.AddLink(nodes[13], nodes[3]);
			// Only point 2 is moved here, so point 1 keeps whatever position the style gave it.
			link.SetPoint(new Point(25, 164), 2);
			link = addflow.AddLink(nodes[15], nodes[8]);
			link = addflow.AddLink(nodes[16], nodes[10]);
			link = addflow.AddLink(nodes[16], nodes[11]);
			link = addflow.AddLink(nodes[17], nodes[9]);
			link = addflow.AddLink(nodes[17], nodes[12]);

			// default link style: polyline
			addflow.LinkStyle = Resources["linkPolyline"] as Style;

		}
		// calculate arrowhead geometry
		static Geometry MakeArrowGeometry(double w, double h)
		{
			PathGeometry pathGeometry = new PathGeometry();
			// A PathFigure's StartPoint is (0,0) by default, so the figure starts at the origin.
			PathFigure pathFigure = new PathFigure();
			// Because the figure is closed, a third segment back to the start is not needed.
			pathFigure.IsClosed = true;

			// define points clockwise
			LineSegment ls1 = new LineSegment();
			// The two segments go to (w, h/2) and (0, h), which gives a triangle pointing right.
			// For example, w=10 and h=8 give the corners (0,0), (10,4) and (0,8).
			ls1.Point = new Point(w, h / 2);
			pathFigure.Segments.Add(ls1);
			LineSegment ls2 = new LineSegment();
			ls2.Point = new Point(0, h);
			pathFigure.Segments.Add(ls2);

			pathGeometry.Figures.Add(pathFigure);
			return pathGeometry;
		}

		#endregion
	}
}

/*
 * Builds a cause-and-effect diagram on the addflow control and connects toolbar buttons, a mode
 * combo box, a bird-view check box and the Delete key to the control's own commands. The
 * constructor calls CreateDiagram, which draws four horizontal lane bands with titles, then adds
 * nine nodes grouped by style, then links them by their position in the node list. The lane
 * rectangles and titles share the Children collection with the nodes, so the linking code filters
 * by Node type before indexing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;


using Norritia.Silverlight.Flow;

using System.Xml.Linq;
using System.Windows.Markup;

namespace DemoFlow
{
	public partial class PageCauseEffect: UserControl
    {
		/// <summary>
		/// InitializeComponent must run first because it sets the addflow field and loads the page
		/// resources that CreateDiagram reads by key.
		/// </summary>
		public PageCauseEffect() {
			// Required to initialize variables
			InitializeComponent();
			CreateDiagram();

			KeyDown += new KeyEventHandler(PageCauseEffect_KeyDown);
		}

		/// <summary>
		/// Pressing Delete does the same as the Delete button and deletes the control's current
		/// selection.
		/// </summary>
		void PageCauseEffect_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Delete) {
				addflow.Delete();
			}
		}

		private void btnClear_Click(object sender, RoutedEventArgs e) {
			addflow.Clear();
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e) {
			addflow.Delete();
		}

		private void btnSelectAll_Click(object sender, RoutedEventArgs e) {
			addflow.SelectAll();
		}

		private void btnUndo_Click(object sender, RoutedEventArgs e) {
			addflow.TaskManager.Undo();
		}

		private void btnRedo_Click(object sender, RoutedEventArgs e) {
			addflow.TaskManager.Redo();
		}

		/// <summary>
		/// SelectionChanged can fire while InitializeComponent is still loading the XAML, before
		/// comboBoxMode is assigned, so the field is tested for null first. The selected index is
		/// cast straight to MouseSelection, so the combo items must stay in the same order as the
		/// enum values.
		/// </summary>
		private void comboBoxMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			if (comboBoxMode != null) {
				addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
			}
		}

        private void btnPrint_Click(object sender, RoutedEventArgs e) {
            Helpers.PrintDiagram(addflow, this.Name);
        }

		private void checkBirdView_Click(object sender, RoutedEventArgs e) {
			// IsChecked is a nullable bool and Value is read directly, so the check box is
			// expected to be only checked or unchecked here.
			if (checkBirdView.IsChecked.Value) {
				addflow.BirdView.Show(900.0, 25.0);
			}
			else {
				addflow.BirdView.Hide();
			}
		}

		private void CreateDiagram() {
			// Assigned before any node is added, so it is already in place for every AddNode call
			// below, none of which passes its own shape.
			addflow.XamlNodeContent = "<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Fill='Transparent' />";

			// The lanes are added before the nodes, so they come earlier in Children and, at equal
			// z-index, are drawn beneath them.
			CreateLanes();

			// Causal area
			addflow.NodeStyle = Resources["nodeFinancialStyle"] as Style;
			// NodeStyle is switched before each group, so each node takes the style last assigned.
			// The y values place each group in a band 25 below the band's top: 25 in the first
			// band (0 to 125), 150 in the second, 275 in the third and 400 in the fourth.
			addflow.AddNode(525.0, 25.0, 150.0, 75.0, "Control expenditure growth");
			addflow.AddNode(275.0, 25.0, 150.0, 75.0, "Improve product contribution");
			addflow.AddNode(25.0, 25.0, 150.0, 75.0, "Maintain profitable growth");
			addflow.NodeStyle = Resources["nodeCustomerStyle"] as Style;
			addflow.AddNode(25.0, 150.0, 150.0, 75.0, "Achieve 95% customer satisfaction");
			addflow.AddNode(275.0, 150.0, 150.0, 75.0, "Improve customer loyalty");
			addflow.NodeStyle = Resources["nodeLearningStyle"] as Style;
			addflow.AddNode(25.0, 400.0, 150.0, 75.0, "Recruit Management internally");
			addflow.AddNode(275.0, 400.0, 150.0, 75.0, "Retain the best people");
			addflow.NodeStyle = Resources["nodeInternalStyle"] as Style;
			addflow.AddNode(25.0, 275.0, 150.0, 75.0, "Improve Product Quality");
			addflow.AddNode(275.0, 275.0, 150.0, 75.0, "Improve sales lead generation");

			// Indices follow the AddNode call order, not the band order: 0 to 2 are the top row
			// from right to left, 3 and 4 are the second band, 5 and 6 the fourth, and 7 and 8 the
			// third.
			Node[] nodes = addflow.Children.OfType<Node>().ToArray();

			// These seven links keep their default routing; for example, 5 to 6 joins the two
			// bottom-band nodes, and 3 to 2 runs up to the leftmost top-row node.
			addflow.AddLink(nodes[5], nodes[6]);
			addflow.AddLink(nodes[6], nodes[7]);
			addflow.AddLink(nodes[6], nodes[8]);
			addflow.AddLink(nodes[7], nodes[3]);
			addflow.AddLink(nodes[3], nodes[2]);
			addflow.AddLink(nodes[8], nodes[0]);
			addflow.AddLink(nodes[3], nodes[4]);

			// The top-row links get explicit end points. Point 0 at x 525 is node 0's left edge
			// and point 1 at x 425 is node 1's right edge (275 + 150), both at y 50 inside the
			// row's 25 to 100 span, which gives a straight horizontal line.
			Link link = addflow.AddLink(nodes[0], nodes[1]);
			link.SetPoint(new Point(525.0, 50.0), 0);
			link.SetPoint(new Point(425.0, 50.0), 1);

			// This follows the same pattern one step to the left: 275 is node 1's left edge and
			// 175 is node 2's right edge (25 + 150).
			link = addflow.AddLink(nodes[1], nodes[2]);
			link.SetPoint(new Point(275.0, 50.0), 0);
			link.SetPoint(new Point(175.0, 50.0), 1);

			// This link spans both gaps at y 85, below the y 50 links. The added point at (350,
			// 120) lies under the row's bottom edge at y 100, so the line bends beneath node 1
			// instead of crossing it.
			link = addflow.AddLink(nodes[0], nodes[2]);
			link.SetPoint(new Point(525.0, 85.0), 0);
			link.SetPoint(new Point(175.0, 85.0), 1);
			link.AddPoint(new Point(350.0, 120.0));
		}

		/// <summary>
		/// Draws four bands, each 125 high, stacked from y 0 and alternating the two brushes. Each
		/// title sits at x 700, 100 below its band's top.
		/// </summary>
		void CreateLanes() {
			Brush lane1Brush = Resources["laneBrush1"] as Brush;
			Brush lane2Brush = Resources["laneBrush2"] as Brush;

			DisplayLane(new Point(0.0, 0.0), lane1Brush);
			DisplayLaneTitle("Financial", new Point(700, 100));
			DisplayLane(new Point(0.0, 125.0), lane2Brush);
			DisplayLaneTitle("Customer", new Point(700, 225));
			DisplayLane(new Point(0.0, 250.0), lane1Brush);
			DisplayLaneTitle("Internal", new Point(700, 350));
			DisplayLane(new Point(0.0, 375.0), lane2Brush);
			DisplayLaneTitle("Learning", new Point(700, 475));
		}

		void DisplayLane(Point position, Brush brush) {
			Rectangle rectangle = new Rectangle();
			Canvas.SetLeft(rectangle, position.X);
			Canvas.SetTop(rectangle, position.Y);
			// Excluded from hit testing so that mouse input is not caught by the band, which spans
			// a fixed width of 2000.
			rectangle.IsHitTestVisible = false;
			rectangle.Width = 2000.0;
			rectangle.Height = 125.0;
			rectangle.Fill = brush;
			addflow.Children.Add(rectangle);
		}

		void DisplayLaneTitle(string title, Point position) {
			TextBlock text = new TextBlock();
			Canvas.SetLeft(text, position.X);
			Canvas.SetTop(text, position.Y);
			text.Text = title;
			text.Foreground = new SolidColorBrush(Colors.Blue);
			text.FontSize = 20.0;
			addflow.Children.Add(text);
		}
	}
}

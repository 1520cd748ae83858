/*
 * Builds a flowchart of a timer-driven encoding check on the addflow control, with the same
 * toolbar, mode, bird-view and Delete-key handlers as the other demo pages. The constructor
 * creates one DropShadowEffect before the diagram exists, and the NodeCreated handler attaches it
 * to each node the control reports as created. CreateDiagram adds a title, eight styled nodes
 * whose shapes are parsed from XAML strings, and labelled yes/no links chosen by node index, one
 * of them routed by hand.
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

using System.Windows.Markup;

namespace DemoFlow
{
	public partial class PageFlowChart: UserControl
	{
		/// <summary>
		/// One effect instance, shared by every node that passes through addflow_NodeCreated.
		/// </summary>
		System.Windows.Media.Effects.DropShadowEffect shadowEffect;

		/// <summary>
		/// The effect is built before InitializeComponent and CreateDiagram, so it already exists
		/// if NodeCreated fires for the nodes added there.
		/// </summary>
		public PageFlowChart() {
			shadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
			shadowEffect.Color = Colors.Gray;
			shadowEffect.Direction = -45;

			// Required to initialize variables
			InitializeComponent();
			CreateDiagram();

			KeyDown += new KeyEventHandler(PageFlowChart_KeyDown);
		}

		void PageFlowChart_KeyDown(object sender, KeyEventArgs e) {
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
		/// The null check covers SelectionChanged firing during XAML loading. The cast relies on
		/// the combo items matching the order of the MouseSelection values.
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
			if (checkBirdView.IsChecked.Value) {
				addflow.BirdView.Show(900.0, 25.0);
			}
			else {
				addflow.BirdView.Hide();
			}
		}

		/// <summary>
		/// Every created node is given the same shadowEffect instance, so any later change to that
		/// object shows on all of them.
		/// </summary>
		private void addflow_NodeCreated(object sender, NodeCreatedEventArgs e) {
			e.Node.Effect = shadowEffect;
		}

		private void CreateDiagram() {
			string rectangleXaml = "<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Black' Fill='White' />";
			// The polygon points trace a 60 by 40 diamond, and Stretch='Fill' scales it to each
			// node's width and height.
			string decisionXaml = "<Polygon xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Black' Fill='White' Stretch='Fill' Points='0,20 30,0 60,20 30,40'/>";

			TextBlock title = new TextBlock();
			Canvas.SetLeft(title, 300);
			Canvas.SetTop(title, 20);
			title.Text = "Encoding Application Flowchart";
			title.Foreground = new SolidColorBrush(Colors.Blue);
			title.FontSize = 14.0;
			addflow.Children.Add(title);

			addflow.NodeStyle = Resources["predefinedProcessStyle"] as Style;
			// XamlReader.Load runs once per node, so each node gets its own shape element, because
			// a Silverlight element can have only one parent.
			addflow.AddNode(100.0, 20.0, 180.0, 60.0, "Timer1:\r\ncalled(every)\r\n2 seconds)", XamlReader.Load(rectangleXaml));
			addflow.NodeStyle = Resources["decisionStyle"] as Style;
			addflow.AddNode(120.0, 120.0, 140.0, 60.0, "Timer1\r\n= true ?", XamlReader.Load(decisionXaml));
			addflow.AddNode(100.0, 220.0, 180.0, 80.0, "Check if a\r\nprevious(encoding)\r\nsession failed", XamlReader.Load(decisionXaml));
			addflow.AddNode(100.0, 360.0, 180.0, 80.0, "Check if newly\r\nupdated files", XamlReader.Load(decisionXaml));
			addflow.NodeStyle = Resources["processStyle"] as Style;
			addflow.AddNode(100.0, 480.0, 180.0, 80.0, "Encoding\r\nStep1\r\n...\r\nStep5", XamlReader.Load(rectangleXaml));
			addflow.NodeStyle = Resources["terminatorStyle"] as Style;
			addflow.AddNode(340.0, 120.0, 140.0, 60.0, "Exit Timer1", XamlReader.Load(rectangleXaml));
			addflow.AddNode(340.0, 360.0, 140.0, 80.0, "Exit Timer1", XamlReader.Load(rectangleXaml));
			addflow.AddNode(120.0, 600.0, 140.0, 60.0, "Exit Timer1", XamlReader.Load(rectangleXaml));
			// Cleared after the last node so that the terminator style does not carry over to
			// anything added later.
			addflow.NodeStyle = null;
			addflow.ConnectorStyle = null;

			// The title TextBlock is filtered out, which leaves indices in AddNode order: 0 is the
			// timer, 1 to 3 are the three decisions, 4 is the encoding step and 5 to 7 are the
			// three exits.
			Node[] nodes = addflow.Children.OfType<Node>().ToArray();

			addflow.AddLink(nodes[0], nodes[1]);
			// The third argument is the link's label, and each decision's "no" branch leads down
			// to the next check.
			addflow.AddLink(nodes[1], nodes[2], "no");
			addflow.AddLink(nodes[2], nodes[3], "no");
			addflow.AddLink(nodes[3], nodes[4], "yes");
			addflow.AddLink(nodes[4], nodes[7]);
			// This is the only link whose label placement is overridden, set to Begin.
			Link link1 = addflow.AddLink(nodes[1], nodes[5], "yes");
			link1.TextPlacementMode = TextPlacementMode.Begin;
			addflow.AddLink(nodes[3], nodes[6], "no");
			// The 2-to-4 "yes" link is routed around the left side. x 100 is the left edge of both
			// nodes. y 260 is node 2's middle (220 + 40), and y 520 is node 4's middle (480 + 40).
			// x 20 is the detour column.
			Link link = addflow.AddLink(nodes[2], nodes[4], "yes");
			// The line style is set before the points, and SetPoint indices 0 to 3 then fix all
			// four points in order.
			link.LineStyle = LineStyle.ChannelVertical;
			link.SetPoint(new Point(100.0, 260.0), 0);
			link.SetPoint(new Point(20.0, 260.0), 1);
			link.SetPoint(new Point(20.0, 520.0), 2);
			link.SetPoint(new Point(100.0, 520.0), 3);
		}
	}
}

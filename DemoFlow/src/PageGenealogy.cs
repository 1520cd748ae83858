/*
 * Shows a family tree on the addflow control and highlights the selection: whenever the control
 * reports a selection change, every node is recoloured, with selected nodes turned red with a glow
 * and the rest black without one. The constructor builds the diagram, hides both scroll bars when
 * the control exposes a ScrollViewer, and hooks the Delete key. CreateDiagram adds three text
 * blocks, eighteen nodes laid out in columns 170 apart and rows 65 apart, and seventeen
 * parent-to-child links chosen by node index.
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
	public partial class PageGenealogy: UserControl
	{
		/// <summary>
		/// CreateDiagram runs after InitializeComponent has set addflow. The ScrollViewer step
		/// comes after it, and the null test skips that step when the control has no ScrollViewer.
		/// </summary>
		public PageGenealogy() {
			// Required to initialize variables
			InitializeComponent();
			CreateDiagram();

			if (addflow.ScrollViewer != null) {
				addflow.ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				addflow.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			}
			KeyDown += new KeyEventHandler(PageGenealogy_KeyDown);
		}

		void PageGenealogy_KeyDown(object sender, KeyEventArgs e) {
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

		private void comboBoxMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			if (comboBoxMode != null) {
				addflow.MouseSelection = (MouseSelection)comboBoxMode.SelectedIndex;
			}
		}

		private void btnPrint_Click(object sender, RoutedEventArgs e) {
			Helpers.PrintDiagram(addflow, this.Name);
        }

        /// <summary>
        /// Rescans every node on each change instead of reading the event data, so nodes that were
        /// just deselected are reset too, and the cost grows with the node count. A new brush is
        /// created for each node on every pass.
        /// </summary>
        private void addflow_SelectionChanged(object sender, Norritia.Silverlight.Flow.SelectionChangedEventArgs e) {
			Node[] nodes = addflow.Children.OfType<Node>().ToArray();

			foreach (Node node in nodes) {
				if (node.IsSelected) {
					node.Foreground = new SolidColorBrush(Colors.Red);
					Helpers.AddGlow(node, 10, Colors.Red);
				}
				else {
					node.Foreground = new SolidColorBrush(Colors.Black);
					Helpers.RemoveGlow(node);
				}
			}
		}

		private void CreateDiagram() {
			string defaultShapeXaml = "<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Black' StrokeThickness='2' Fill='White' />";
			string kingShapeXaml = "<Rectangle xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Stroke='Blue' StrokeThickness='2' Fill='Yellow' />";

			// Sets the default white, black-bordered shape. Nodes given kingShapeXaml override it with
			// the yellow shape that marks a king.
			addflow.XamlNodeContent = defaultShapeXaml;

			// The three text blocks are added before the nodes, but they are not Node, so they do
			// not shift the indices used for linking.
			TextBlock title = new TextBlock {
				Text = "The Bourbons", Foreground = new SolidColorBrush(Colors.Orange), FontSize = 18.0
			};
			Canvas.SetLeft(title, 100);
			Canvas.SetTop(title, 100);
			addflow.Children.Add(title);

			TextBlock title2 = new TextBlock {
				Text = "(The yellow color indicates a king)", Foreground = new SolidColorBrush(Colors.Black), FontSize = 10.0
			};
			Canvas.SetLeft(title2, 100);
			Canvas.SetTop(title2, 130);
			addflow.Children.Add(title2);

			TextBlock title3 = new TextBlock {
				Text = "In this diagram, you can just select nodes. You cannot select links.\r\nYou cannot move or resize a node and you cannot create new nodes or new links.",
				Foreground = new SolidColorBrush(Colors.Black), FontSize = 10.0
			};
			Canvas.SetLeft(title3, 600);
			Canvas.SetTop(title3, 100);
			addflow.Children.Add(title3);

			// Nodes are laid out on a grid: columns at x 10, 180, 350 and 520 (160 wide plus a 10
			// gap), and rows 65 apart (50 tall plus 15). Each node given kingShapeXaml gets a
			// freshly parsed shape, because one element cannot belong to two nodes.
			addflow.AddNode(350.0, 20.0, 160.0, 50.0, "Antoine de Bourbon\r\n1518-1562");
			addflow.AddNode(350.0, 85.0, 160.0, 50.0, "Henry IV\r\n1553-1569-1610", XamlReader.Load(kingShapeXaml));
			addflow.AddNode(350.0, 150.0, 160.0, 50.0, "Louis XIII\r\n1601-1610-1643", XamlReader.Load(kingShapeXaml));
			addflow.AddNode(180.0, 215.0, 160.0, 50.0, "Louis XIV dit le Grand\r\n1638-1643-1715", XamlReader.Load(kingShapeXaml));
			addflow.AddNode(180.0, 280.0, 160.0, 50.0, "Louis de France\r\nGrand Dauphin\r\n1661-1711");
			addflow.AddNode(180.0, 345.0, 160.0, 50.0, "Louis de France\r\nDauphin\r\n1682-1712");
			addflow.AddNode(180.0, 410.0, 160.0, 50.0, "Louis XV\r\n1710-1715-1774", XamlReader.Load(kingShapeXaml));
			addflow.AddNode(180.0, 475.0, 160.0, 50.0, "Louis de France\r\nDauphin\r\n1729-1765");
			addflow.AddNode(10.0, 540.0, 160.0, 50.0, "Louis XVI\r\n1754-1774-1792-1793", XamlReader.Load(kingShapeXaml));
			// Placed 60 below node 8 rather than at the 65 row step, directly under its parent in
			// the x 10 column.
			addflow.AddNode(10.0, 600.0, 160.0, 50.0, "Louis XVII\r\n1785-1795?");
			addflow.AddNode(180.0, 540.0, 160.0, 50.0, "Louis XVIII\r\n1755-1814-1824", XamlReader.Load(kingShapeXaml));
			addflow.AddNode(350.0, 540.0, 160.0, 50.0, "Charles X\r\n1757-1824-1830-1836", XamlReader.Load(kingShapeXaml));
			// Starts the second branch in the x 520 column, on the same y 215 row as node 3 on the
			// main line.
			addflow.AddNode(520.0, 215.0, 160.0, 50.0, "Philippe d'Orléans\r\n1640-1701");
			addflow.AddNode(520.0, 280.0, 160.0, 50.0, "Philippe II d'Orléans\r\n1674-1723");
			addflow.AddNode(520.0, 345.0, 160.0, 50.0, "Louis d'Orléans\r\n1703-1752");
			addflow.AddNode(520.0, 410.0, 160.0, 50.0, "Louis-Philippe d'Orléans\r\n1725-1785");
			addflow.AddNode(520.0, 475.0, 160.0, 50.0, "Louis-Philippe Joseph\r\ndit Philippe Egalité\r\n1743-1793");
			addflow.AddNode(520.0, 540.0, 160.0, 50.0, "Louis-Philippe\r\n1773-1830-1848-1850", XamlReader.Load(kingShapeXaml));

			// Indices follow AddNode order: 0 to 11 are the main line and its last generation, and
			// 12 to 17 are the x 520 branch.
			Node[] nodes = addflow.Children.OfType<Node>().ToArray();

			// Links 0 to 7 form a chain down the main line, stepping from the x 350 column to the
			// x 180 column at node 3.
			addflow.AddLink(nodes[0], nodes[1]);
			addflow.AddLink(nodes[1], nodes[2]);
			addflow.AddLink(nodes[2], nodes[3]);
			addflow.AddLink(nodes[3], nodes[4]);
			addflow.AddLink(nodes[4], nodes[5]);
			addflow.AddLink(nodes[5], nodes[6]);
			addflow.AddLink(nodes[6], nodes[7]);
			addflow.AddLink(nodes[7], nodes[8]);
			addflow.AddLink(nodes[8], nodes[9]);
			// Node 7 has three children, 8, 10 and 11, all on the y 540 row.
			addflow.AddLink(nodes[7], nodes[10]);
			addflow.AddLink(nodes[7], nodes[11]);
			// Node 2 is the fork, linking to both 3 and 12; the branch then chains from 12 through
			// 17.
			addflow.AddLink(nodes[2], nodes[12]);
			addflow.AddLink(nodes[12], nodes[13]);
			addflow.AddLink(nodes[13], nodes[14]);
			addflow.AddLink(nodes[14], nodes[15]);
			addflow.AddLink(nodes[15], nodes[16]);
			addflow.AddLink(nodes[16], nodes[17]);
		}
	}
}

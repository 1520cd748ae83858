/*
 * Shows a family tree as a fixed diagram built in the constructor and highlights whichever item
 * the user selects. CreateDiagram draws a title and a remark, adds rectangular nodes through the
 * AddNode helper, and then links them by their position in the control's item list. The
 * selectedItem field keeps the item that is highlighted, so the SelectionChanged handler can undo
 * its red glow and red text when the selection moves or is cleared.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Globalization;
using Norritia.WPF.Flow;

namespace DemoFlow {
	public partial class Genealogy : Page {

		/// <summary>
		/// Holds the one item that currently has the red glow and red text, or null when nothing is
		/// highlighted.
		/// </summary>
		private Item selectedItem;

		public Genealogy() {
			InitializeComponent();
			// The template is applied explicitly because the diagram is built in the constructor,
			// before the control would normally be templated for display.
			addflow.ApplyTemplate();
			CreateDiagram(addflow);
		}

		// A selection changed has occured
		private void addflow_SelectionChanged(object sender, Norritia.WPF.Flow.SelectionChangedEventArgs e) {
			// Remove the selection of the previous item
			if(selectedItem != null) {
				MainWindow.RemoveGlow(selectedItem);
				selectedItem.Foreground = new SolidColorBrush(Colors.Black);
			}
			// Only the first selected item is highlighted, even when several items are selected.
			if(addflow.SelectedItems.Count > 0) {
				// Store the dropshadow effect of the item
				selectedItem = addflow.SelectedItems[0];
				// The item's current effect is kept in its Tag before the glow is added, so the
				// drop shadow is still stored there.
				selectedItem.SetValue(System.Windows.FrameworkElement.TagProperty, selectedItem.Visual.Effect);
				// Add the red colored glowing effect
				MainWindow.AddGlow(selectedItem, 10, Colors.Red);
				// Change text color to red
				selectedItem.Foreground = new SolidColorBrush(Colors.Red);
			} else if(selectedItem != null) {
				// Cancel text color
				selectedItem.Foreground = new SolidColorBrush(Colors.Black);
				selectedItem = null;
			}
		}

		// Create the genealogical tree of the Bourbons
		void CreateDiagram(AddFlow addflow) {
			// The title visual is added before any node, so it sits under the diagram items in the
			// control's visual children.
			DisplayTitleAndRemark();
			// NodeModel is given a rectangle geometry before the nodes below are built.
			addflow.NodeModel.Geometry = new RectangleGeometry(new Rect(0, 0, 64, 64));
			AddNode(addflow, 350, 20, 160, 50, "Antoine de Bourbon\r\n1518-1562", false);
			AddNode(addflow, 350, 85, 160, 50, "Henry IV\r\n1553-1569-1610", true);
			AddNode(addflow, 350, 150, 160, 50, "Louis XIII\r\n1601-1610-1643", true);
			AddNode(addflow, 180, 215, 160, 50, "Louis XIV dit le Grand\r\n1638-1643-1715", true);
			AddNode(addflow, 180, 280, 160, 50, "Louis de France\r\nGrand Dauphin\r\n1661-1711", false);
			AddNode(addflow, 180, 345, 160, 50, "Louis de France\r\nDauphin\r\n1682-1712", false);
			AddNode(addflow, 180, 410, 160, 50, "Louis XV\r\n1710-1715-1774", true);
			AddNode(addflow, 180, 475, 160, 50, "Louis de France\r\nDauphin\r\n1729-1765", false);
			AddNode(addflow, 10, 540, 160, 50, "Louis XVI\r\n1754-1774-1792-1793", true);
			AddNode(addflow, 10, 600, 160, 50, "Louis XVII\r\n1785-1795?", false);
			AddNode(addflow, 180, 540, 160, 50, "Louis XVIII\r\n1755-1814-1824", true);
			AddNode(addflow, 350, 540, 160, 50, "Charles X\r\n1757-1824-1830-1836", true);
			AddNode(addflow, 520, 215, 160, 50, "Philippe d'Orléans\r\n1640-1701", false);
			AddNode(addflow, 520, 280, 160, 50, "Philippe II d'Orléans\r\n1674-1723", false);
			AddNode(addflow, 520, 345, 160, 50, "Louis d'Orléans\r\n1703-1752", false);
			AddNode(addflow, 520, 410, 160, 50, "Louis-Philippe d'Orléans\r\n1725-1785", false);
			AddNode(addflow, 520, 475, 160, 50, "Louis-Philippe Joseph\r\ndit Philippe Egalité\r\n1743-1793", false);
			AddNode(addflow, 520, 540, 160, 50, "Louis-Philippe\r\n1773-1830-1848-1850", true);
			// OfType keeps only nodes, and no links exist yet at this point. The indexes below
			// assume Items lists the nodes in the order of the AddNode calls above, so inserting a
			// new AddNode call shifts every later index.
			Node[] nodes = addflow.Items.OfType<Node>().ToArray();
			AddLink(addflow, nodes[0], nodes[1]);
			AddLink(addflow, nodes[1], nodes[2]); 
			AddLink(addflow, nodes[2], nodes[3]);
			AddLink(addflow, nodes[3], nodes[4]);
			AddLink(addflow, nodes[4], nodes[5]);
			AddLink(addflow, nodes[5], nodes[6]);
			AddLink(addflow, nodes[6], nodes[7]);
			AddLink(addflow, nodes[7], nodes[8]);
			AddLink(addflow, nodes[8], nodes[9]);
			AddLink(addflow, nodes[7], nodes[10]);
			AddLink(addflow, nodes[7], nodes[11]);
			AddLink(addflow, nodes[2], nodes[12]);
			AddLink(addflow, nodes[12], nodes[13]);
			AddLink(addflow, nodes[13], nodes[14]);
			AddLink(addflow, nodes[14], nodes[15]);
			AddLink(addflow, nodes[15], nodes[16]);
			AddLink(addflow, nodes[16], nodes[17]);
		}

		// Add a node using AddFlow
		Node AddNode(AddFlow addflow, float left, float top, float width, float height, string text, bool isKing) {
			// A node flagged as king gets a plain yellow fill; any other node keeps its default
			// fill.
			Node node = new Node(left, top, width, height, text, addflow);
			if(isKing) {
				// Put the cells of the kings in yellow
				node.Fill = Brushes.Yellow;
			}
			addflow.AddNode(node);
			return node;
		}

		// Add a link using AddFlow
		Link AddLink(AddFlow addflow, Node org, Node dst) {
			// The link is created with null text and without pin indexes.
			Link link = new Link(org, dst, null, addflow);
			addflow.AddLink(link);
			return link;
		}

		// Display the title and the remark
		private void DisplayTitleAndRemark() {
			// The two lines of text are drawn once into a single DrawingVisual at fixed points, 30
			// units apart vertically, with the invariant culture so output does not depend on the
			// user's locale.
			DrawingVisual visual = new DrawingVisual();
			DrawingContext dc = visual.RenderOpen();
			FormattedText text1 = new FormattedText("The Bourbons", CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight, new Typeface("Arial"), 18, Brushes.Orange);
			dc.DrawText(text1, new Point(100, 100));
			FormattedText text2 = new FormattedText("(The yellow color indicates a king)", CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Green);
			dc.DrawText(text2, new Point(100, 130));
			// The drawing context must be closed before the visual is added, or its content is not
			// committed.
			dc.Close();
			addflow.Visual.Children.Add(visual);
		}
	}
}

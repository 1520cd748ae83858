/*
 * Builds a small network of eleven named nodes joined by arrows once the AddFlow control has
 * loaded, and highlights whichever item is selected. CreateDiagram adds the nodes through AddNode,
 * which sizes each one to its text. It then reads nodes and links back from addflow.Items by
 * position to recolor some of them. Those positions assume Items keeps the order of the AddNode
 * and AddLink calls, so inserting or reordering a call changes which items get restyled.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class SocialNetwork : Page
	{
		public SocialNetwork ()
		{
			InitializeComponent ();
			
			addflow.Loaded += addflow_Loaded;
		}
		
		void addflow_Loaded (object sender, RoutedEventArgs e)
		{
			CreateDiagram (addflow);
		}
		
		Item selectedItem;
		void addflow_SelectionChanged (object sender, Norritia.WPF.Flow.SelectionChangedEventArgs e)
		{
			if (selectedItem != null) {
				MainWindow.RemoveGlow (selectedItem);
				selectedItem.Foreground = new SolidColorBrush (Colors.Black);
			}
			// Only the first selected item is highlighted. The field keeps it so that the next
			// change can take off its glow and turn its text black again.
			if (addflow.SelectedItems.Count > 0) {
				selectedItem = addflow.SelectedItems[0];
				// Keeps the item's current visual effect in its Tag before the glow is added.
				selectedItem.SetValue (FrameworkElement.TagProperty, selectedItem.Visual.Effect);
				MainWindow.AddGlow (selectedItem, 5, Colors.Black);
				selectedItem.Foreground = new SolidColorBrush (Colors.Red);
			}
			else if (selectedItem != null) {
				selectedItem.Foreground = new SolidColorBrush (Colors.Black);
				selectedItem = null;
			}
		}
		
		void CreateDiagram (AddFlow addflow)
		{
			addflow.NodeModel.Geometry = new RectangleGeometry (new Rect (0, 0, 64, 64));
			
			AddNode (addflow, "Johnny", 330, 150);
			AddNode (addflow, "Robert", 400, 300);
			AddNode (addflow, "Christian", 480, 150);
			AddNode (addflow, "Ibrahim", 550, 300);
			AddNode (addflow, "Ayako", 20, 310);
			AddNode (addflow, "David", 330, 410);
			AddNode (addflow, "Aurelia", 220, 280);
			AddNode (addflow, "Elisabeth", 120, 170);
			AddNode (addflow, "Patrick", 240, 50);
			AddNode (addflow, "Dimitri", 120, 410);
			AddNode (addflow, "Diana", 400, 20);
			
			// With the nodes in the order they were added, indexes 0 to 10 run from Johnny to
			// Diana, so 4, 6, 7 and 10 are Ayako, Aurelia, Elisabeth and Diana.
			Node[] nodes = addflow.Items.OfType<Node> ().ToArray ();
			nodes[4].Foreground = Brushes.Blue;
			nodes[6].Foreground = Brushes.Blue;
			nodes[7].Foreground = Brushes.Blue;
			nodes[10].Foreground = Brushes.Blue;
					
			// JOHNNY			
			AddLink (addflow, nodes[0], nodes[1]);
			AddLink (addflow, nodes[0], nodes[2]);
			AddLink (addflow, nodes[0], nodes[8]);
			
			// ROBERT
			AddLink (addflow, nodes[1], nodes[6]);
			
			// CHRISTIAN
			AddLink (addflow, nodes[2], nodes[1]);
			AddLink (addflow, nodes[2], nodes[3]);
			
			// IBRAHIM
			AddLink (addflow, nodes[3], nodes[1]);
			
			// ROBERT			
			AddLink (addflow, nodes[1], nodes[5]);
			
			AddLink (addflow, nodes[5], nodes[6]);
			
			AddLink (addflow, nodes[6], nodes[0]);
			
			AddLink (addflow, nodes[7], nodes[4]);
			AddLink (addflow, nodes[7], nodes[6]);
			
			AddLink (addflow, nodes[8], nodes[7]);
			
			// DIMITRI		
			AddLink (addflow, nodes[9], nodes[4]);
			AddLink (addflow, nodes[9], nodes[5]);
			
			AddLink (addflow, nodes[10], nodes[0]);
			AddLink (addflow, nodes[10], nodes[2]);
			AddLink (addflow, nodes[10], nodes[8]);
			
					
			// Counting the AddLink calls above, the eighteen links are numbered 0 to 17. That
			// makes 3, 12, 13 and 17 the links Robert to Aurelia, Patrick to Elisabeth, Dimitri to
			// Ayako and Diana to Patrick.
			Link[] links = addflow.Items.OfType<Link> ().ToArray ();
			
			links[3].StrokeThickness = 2;
			links[3].Stroke = new SolidColorBrush (Colors.Brown);
			links[12].StrokeThickness = 2;
			links[12].Stroke = new SolidColorBrush (Colors.Brown);
			links[13].StrokeThickness = 2;
			links[13].Stroke = new SolidColorBrush (Colors.Brown);
			links[17].StrokeThickness = 2;
			links[17].Stroke = new SolidColorBrush (Colors.Brown);						
		}

		Node AddNode (AddFlow addflow, string name, double left, double top)
		{
			Node node = new Node (left, top, 1, 1, name, addflow);			// This way x & y of node = left & top of rectangle
			// The 1 by 1 size passed above lasts only until this call sets the size from the text.
			SetNodeSizeToText (node);
			addflow.AddNode (node);
			return node;
		}
		
		Link AddLink (AddFlow addflow, Node org, Node dst)
		{
			// A null text gives the link no label.
			Link link = new Link (org, dst, null, addflow);
			addflow.AddLink (link);
			return link;
		}
		
		void SetNodeSizeToText (Node node)
		{
			// Measures the node's text with the node's own font settings and trimming, then adds 2
			// to the width and the height as padding.
			Typeface typeface = new Typeface (node.FontFamily, node.FontStyle, node.FontWeight, node.FontStretch);			
			FormattedText formattedText = new FormattedText (node.Text, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, node.FontSize, node.Foreground);
			formattedText.Trimming = node.TextTrimming;			
			node.Size = new Size (formattedText.Width + 2, formattedText.Height + 2);
		}
	}
}

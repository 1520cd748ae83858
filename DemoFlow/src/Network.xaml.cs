/*
 * Builds a fixed network picture on an AddFlow control: five image nodes joined in a ring by
 * orange links. The constructor applies the control's template and then fills the diagram.
 * CreateDiagram sets the node and link models, adds the nodes, reads them back from Items to
 * attach images, and connects them through AddLink.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Norritia.WPF.Flow;

namespace DemoFlow
{
	/// <summary>
	/// Interaction logic for Network.xaml
	/// </summary>
	public partial class Network : Page
	{
		#region Construction
		public Network()
		{
			InitializeComponent();

			// Apply the template so that Part_Canvas is available
			addflow.ApplyTemplate();
			
			// create diagram content programmaticaly
			CreateDiagram(addflow);
		}
		#endregion
	
	
		#region Create content
		private void CreateDiagram(AddFlow addflow)
		{
			Image computerImage = new Image();
			computerImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Computer.png"));
			Image computerImage2 = new Image();
			computerImage2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Computer.png"));
			Image printerImage = new Image();
			printerImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Printer.png"));
			Image usersImage = new Image();
			usersImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Users.png"));
			Image laptopImage = new Image();
			laptopImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Laptop.png"));
			
			// Each node gets a transparent 1×1 rectangle shape with its label to the right, so
			// mainly the picture and the name show.
			addflow.NodeModel.Geometry = new RectangleGeometry(new Rect(0, 0, 1, 1));
			addflow.NodeModel.Fill = Brushes.Transparent;
			addflow.NodeModel.Stroke = Brushes.Transparent;
			addflow.NodeModel.TextPosition = TextPosition.MarginRight;
			
			Node n = new Node(30, 135, 50, 70, "Paul", addflow);
			addflow.AddNode(n);
			n = new Node(180, 30, 50, 70, "Vera", addflow);
			addflow.AddNode(n);
			n = new Node(435, 105, 50, 70, "Chang", addflow);
			addflow.AddNode(n);
			// The laptop and users nodes have empty labels and are 50 high, not 70.
			n = new Node(375, 255, 50, 50, "", addflow);
			addflow.AddNode(n);
			n = new Node(135, 270, 50, 50, "", addflow);
			addflow.AddNode(n);
			

			// Images and links are assigned by position, so these indexes rely on Items listing
			// the nodes in the order they were added: 0 Paul, 1 Vera, 2 Chang, then the two
			// unlabeled nodes.
			Node[] nodes = addflow.Items.OfType<Node>().ToArray();
			nodes[0].Image = computerImage.Source;
			nodes[1].Image = computerImage2.Source;
			nodes[2].Image = printerImage.Source;
			nodes[3].Image = laptopImage.Source;
			nodes[4].Image = usersImage.Source;
			addflow.LinkModel.Stroke = Brushes.Orange;
			addflow.LinkModel.IsStretchable = false;
			// Each node links to the next, and the last links back to the first, closing a ring of
			// five links.
			AddLink(addflow, nodes[0], nodes[1]);
			AddLink(addflow, nodes[1], nodes[2]);
			AddLink(addflow, nodes[2], nodes[3]);
			AddLink(addflow, nodes[3], nodes[4]);
			AddLink(addflow, nodes[4], nodes[0]);
		}
		
		private Link AddLink(AddFlow addflow, Node org, Node dst)
		{
			Link link = new Link(org, dst, null, addflow);
			addflow.AddLink(link);
			return link;
		}
		#endregion
	}
}

/*
 * Lays out a small graph symmetrically. The constructor applies the template and builds 19 labeled
 * 30×30 nodes joined by 18 links; together these links reach every node, so the graph is a single
 * tree. The layout button reads the margins and vertex distance from text boxes and three
 * radio-button choices. It then runs LayoutFlow.SymmetricLayout on the whole diagram between
 * TaskManager.BeginAction and EndAction.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Norritia.WPF.Flow;
using Norritia.WPF.Flow.Layout;

namespace DemoFlow
{
	/// <summary>
	/// Interaction logic for SymmetricLayout.xaml
	/// </summary>
	public partial class SymmetricLayout : Page
	{
		#region Construction
		public SymmetricLayout()
		{
			InitializeComponent();

			// Apply the template so that Part_Canvas is available
			addflow.ApplyTemplate();
			
			// create diagram content programmaticaly
			CreateDiagram();
		}
		#endregion
		
		
		#region Create content
		private void CreateDiagram()
		{
			// Nodes are added in label order a to s, which fixes their indexes below: a is 0, e is
			// 4, p is 15, q is 16 and s is 18.
			AddNode(addflow, 62, 129, 30, 30, "a");
			AddNode(addflow, 63, 185, 30, 30, "b");
			AddNode(addflow, 25, 279, 30, 30, "c");
			AddNode(addflow, 17, 217, 30, 30, "d");
			AddNode(addflow, 94, 188, 30, 30, "e");
			AddNode(addflow, 125, 250, 30, 30, "f");
			AddNode(addflow, 187, 203, 30, 30, "g");
			AddNode(addflow, 207, 141, 30, 30, "h");
			AddNode(addflow, 73, 307, 30, 30, "i");
			AddNode(addflow, 102, 342, 30, 30, "j");
			AddNode(addflow, 311, 217, 30, 30, "k");
			AddNode(addflow, 303, 264, 30, 30, "l");
			AddNode(addflow, 332, 172, 30, 30, "m");
			AddNode(addflow, 316, 82, 30, 30, "n");
			AddNode(addflow, 287, 45, 30, 30, "o");
			AddNode(addflow, 155, 121, 30, 30, "p");
			AddNode(addflow, 94, 105, 30, 30, "q");
			AddNode(addflow, 40, 74, 30, 30, "r");
			AddNode(addflow, 47, 25, 30, 30, "s");
				
				// create links
		Node[] nodes = addflow.Items.OfType<Node>().ToArray();
		

				// Links refer to nodes by index, so the first link is q–e and the second is q–p; e
				// and p are the hubs, each with four more links.
				AddLink(addflow, nodes[16], nodes[4]);
				AddLink(addflow, nodes[16], nodes[15]);
				AddLink(addflow, nodes[15], nodes[7]);
				AddLink(addflow, nodes[15], nodes[5]);
				AddLink(addflow, nodes[15], nodes[13]);
				AddLink(addflow, nodes[13], nodes[14]);
				AddLink(addflow, nodes[7], nodes[12]);
				AddLink(addflow, nodes[4], nodes[18]);
				AddLink(addflow, nodes[18], nodes[17]);
				AddLink(addflow, nodes[2], nodes[1]);
				AddLink(addflow, nodes[4], nodes[2]);
				AddLink(addflow, nodes[4], nodes[0]);
				AddLink(addflow, nodes[0], nodes[3]);
				AddLink(addflow, nodes[4], nodes[8]);
				AddLink(addflow, nodes[8], nodes[9]);
				AddLink(addflow, nodes[5], nodes[6]);
				AddLink(addflow, nodes[15], nodes[11]);
				AddLink(addflow, nodes[11], nodes[10]);
		
		}

		private Node AddNode(AddFlow addflow, double left, double top, double width, double height, string text)
		{
			Node node = new Node(left, top, width, height, text, addflow);
			addflow.AddNode(node);
			return node;
		}
		
		private Link AddLink(AddFlow addflow, Node org, Node dst)
		{
			Link link = new Link(org, dst, null, addflow);
			addflow.AddLink(link);
			return link;
		}	
		#endregion
		#region Apply: Layout
				
		private void buttonLayout_Click(object sender, RoutedEventArgs e)
		{
			// get value of the sFlow parameters
			double xMargin, yMargin, distance;
			try
			{
				// double.Parse follows the current culture, so the expected decimal separator
				// depends on the system settings.
				xMargin = double.Parse(textBoxSFlowXMargin.Text);
				yMargin = double.Parse(textBoxSFlowYMargin.Text);
				distance = double.Parse(textBoxSFlowVertexDistance.Text);
			}
			catch (Exception ex)
			{
				// Empty or non-numeric text is reported, and nothing is laid out.
				MessageBox.Show(ex.Message, this.Title);
				return;
			}
			// IsChecked is a nullable bool and .Value throws when it is null, so these lines
			// expect each button to be either checked or unchecked.
			bool keepNodesPositions = radioButtonSFlowUnmoveableNodesAccepted.IsChecked.Value;
			bool raiseAlgorithmEvent = radioButtonSFlowSendStepEvent.IsChecked.Value;
			bool randomStart = radioButtonSFlowRandomStart.IsChecked.Value;
			
			// execute layout
			addflow.TaskManager.BeginAction(1002);
			// The parsed margins become a Size, which does not accept negative values, and this
			// call sits outside the try block above.
			LayoutFlow.SymmetricLayout(addflow, distance, new Size(xMargin,yMargin), keepNodesPositions, randomStart, raiseAlgorithmEvent);
			addflow.TaskManager.EndAction();
		}
		#endregion
	}
}

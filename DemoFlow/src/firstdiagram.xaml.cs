/*
 * Builds the same diagram of three nodes, three links and one caption in three ways, and only
 * CreateDiagram is called, from the Loaded handler. CreateDiagram creates every item first and
 * then adds them. CreateDiagram2 adds the nodes and then reads them back from addflow.Items to
 * link them. CreateDiagram3 uses small helpers that each construct one item, add it and return it.
 */
using System.Windows;
using System.Windows.Controls;
using Norritia.WPF.Flow;
using System.Linq;

namespace DemoFlow
{
	public partial class FirstDiagram : Page
	{
		public FirstDiagram()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(FirstDiagram_Loaded);
		}

		private void FirstDiagram_Loaded(object sender, RoutedEventArgs e)
		{
			CreateDiagram(this.addflow);
		}

		// create diagram in code
		private void CreateDiagram(AddFlow addflow)
		{
			// create nodes
			Node node1 = new Node(50, 50, 80, 80, "First node", addflow);
			Node node2 = new Node(280, 160, 100, 80, "Second node", addflow);
			Node node3 = new Node(50, 210, 80, 80, "Third node", addflow);

			// create links
			Link link1 = new Link(node1, node2, "link 1", addflow);
			Link link2 = new Link(node2, node2, "link 2", addflow);
			Link link3 = new Link(node2, node3, "link 3", addflow);

			// create caption
			Caption caption = new Caption(200, 30, 100, 20, "Our first diagram", null, addflow);

			// add nodes to diagram
			addflow.AddNode(node1);
			addflow.AddNode(node2);
			addflow.AddNode(node3);

			// add links to diagram
			addflow.AddLink(link1);
			addflow.AddLink(link2);
			addflow.AddLink(link3);

			// add caption to diagram
			addflow.AddCaption(caption);
		}

		// equivalent but using syntactic sugar
		private void CreateDiagram2(AddFlow addflow)
		{
			// create nodes
			addflow.AddNode(new Node(50, 50, 80, 80, "First node", addflow));
			addflow.AddNode(new Node(280, 160, 100, 80, "Second node", addflow));
			addflow.AddNode(new Node(50, 210, 80, 80, "Third node", addflow));

			// The links below index this array as nodes 0, 1 and 2. This relies on Items listing
			// the nodes in the order they were added, with no other nodes present; nodes added
			// earlier would shift the indices and the links would join the wrong nodes.
			var nodes = addflow.Items.OfType<Node>().ToArray();
			
			// create links
			addflow.AddLink(new Link(nodes[0], nodes[1], "link 1", addflow));
			// link 2 starts and ends at nodes[1], the second node.
			addflow.AddLink(new Link(nodes[1], nodes[1], "link 2", addflow));
			addflow.AddLink(new Link(nodes[1], nodes[2], "link 3", addflow));

			// add caption to diagram
			addflow.AddCaption(new Caption(200, 30, 100, 20, "Our first diagram", null, addflow));
		}

		// equivalent, writing our own methods to create the diagram items
		private void CreateDiagram3(AddFlow addflow)
		{
			// create nodes
			var node1 = AddNode(addflow, 50, 50, 80, 80, "First node");
			var node2 = AddNode(addflow, 280, 160, 100, 80, "Second node");
			var node3 = AddNode(addflow, 50, 210, 80, 80, "Third node");

			// create links
			AddLink(addflow, node1, node2, "link 1");
			AddLink(addflow, node2, node2, "link 2");
			AddLink(addflow, node2, node3, "link 3");

			// add caption to diagram
			AddCaption(addflow, 200, 30, 100, 20, "Our first diagram", null);
		}
		/// <summary>
		/// Returns the node after adding it, so the caller can pass it straight to AddLink.
		/// </summary>
		private Node AddNode(AddFlow addflow, float left, float top, float width, float height, string text)
		{
			Node node = new Node(left, top, width, height, text, addflow);
			addflow.AddNode(node);
			return node;
		}
		private Link AddLink(AddFlow addflow, Node org, Node dst, string text)
		{
			Link link = new Link(org, dst, text, addflow);
			addflow.AddLink(link);
			return link;
		}
		/// <summary>
		/// owner may be null, as in CreateDiagram3, for a caption not tied to a node or link. The
		/// coordinates here are doubles, while AddNode takes floats.
		/// </summary>
		private Caption AddCaption(AddFlow addflow, double left, double top, double width, double height, string text, Item owner)
		{
			Caption caption = new Caption(left, top, width, height, text, owner, addflow);
			addflow.AddCaption(caption);
			return caption;
		}
	}
}

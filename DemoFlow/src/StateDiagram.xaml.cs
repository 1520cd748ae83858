using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;

using Norritia.WPF.Flow;
using System.Xml;
using System.IO;

namespace DemoFlow
{
	/// <summary>
	/// Interaction logic for StateDiagram.xaml
	/// </summary>
	public partial class StateDiagram : Page
	{	
		#region Construction/Destruction
		public StateDiagram()
		{
			InitializeComponent();
			
			// DependencyPropertyDescriptor.AddValueChanged is used because AddFlow exposes
			// IsStretching and IsResizing as dependency properties without change events. Each
			// handler runs once when the drag starts and again when it ends. The descriptors keep
			// a watched control alive, so the handlers are attached only while the page is loaded.
			stretchingDescriptor = DependencyPropertyDescriptor.FromProperty(AddFlow.IsStretchingProperty, typeof(AddFlow));
			resizingDescriptor = DependencyPropertyDescriptor.FromProperty(AddFlow.IsResizingProperty, typeof(AddFlow));
			
			// Content is built on Loaded rather than in the constructor, so the control is in the
			// visual tree before nodes are added.
			Loaded += StateDiagram_Loaded;
			Unloaded += StateDiagram_Unloaded;
		}
		private DependencyPropertyDescriptor stretchingDescriptor, resizingDescriptor;
		#endregion
	
		
		#region Layout
		private void StateDiagram_Loaded(object sender, RoutedEventArgs e)
		{
			// FromProperty can return null, so the handler is only attached when a descriptor
			// exists.
			if (stretchingDescriptor != null) stretchingDescriptor.AddValueChanged(addflow, IsStretchingChanged);
			if (resizingDescriptor != null) resizingDescriptor.AddValueChanged(addflow, IsResizingChanged);
			// create diagram content programmaticaly
			CreateDiagram(addflow);
		}
		
		private void StateDiagram_Unloaded(object sender, RoutedEventArgs e)
		{
			if (stretchingDescriptor != null) stretchingDescriptor.RemoveValueChanged(addflow, IsStretchingChanged);
			if (resizingDescriptor != null) resizingDescriptor.RemoveValueChanged(addflow, IsResizingChanged);
		}
	
	
		#region Selection
		private Item selectedItem;
		private void addflow_SelectionChanged(object sender, Norritia.WPF.Flow.SelectionChangedEventArgs e)
		{
			// The glow is removed from the previous item before a new one gets it, so at most one
			// item glows at a time.
			if (selectedItem != null) MainWindow.RemoveGlow(selectedItem);
			
			// Only the first selected item is highlighted, even when several are selected.
			if (addflow.SelectedItems.Count > 0)
			{
				selectedItem = addflow.SelectedItems[0];
				MainWindow.AddGlow(selectedItem, 10, Colors.Orange);
			}
			else selectedItem = null;
		}
		
		
		/// <summary>
		/// A stretched link is drawn pale violet red during the drag and gets its own stroke back
		/// afterwards. Only the first selected item is checked, and nothing changes when
		/// that item is a node.
		/// </summary>
		private void IsStretchingChanged(object sender, EventArgs args)
		{
			AddFlow flow = sender as AddFlow;
			if (flow.SelectedItems.Count > 0)
			{
				Link link = flow.SelectedItems[0] as Link;
				// The link's own stroke is kept, so the orange "Design problem" link comes back
				// orange after a stretch.
				if (link != null)
				{
					if (flow.IsStretching) linkStroke = link.Stroke;
					link.Stroke = flow.IsStretching ? Brushes.PaleVioletRed : linkStroke;
				}
			}
		}
		private Brush linkStroke;
		private Dictionary<Node, Brush> nodeStrokes = new Dictionary<Node, Brush>();
		
		
		private void IsResizingChanged(object sender, EventArgs args)
		{
			AddFlow flow = sender as AddFlow;
			// The selection is copied to an array before the stroke is changed, so changing node
			// strokes cannot disturb the enumeration.
			Node[] nodes = flow.SelectedItems.OfType<Node>().ToArray();
			// As with links, each node gets its own stroke back after a resize.
			foreach (Node n in nodes)
			{
				if (flow.IsResizing) nodeStrokes[n] = n.Stroke;
				n.Stroke = flow.IsResizing ? Brushes.PaleVioletRed : nodeStrokes[n];
			}
		}
		#endregion
		
		
		#region Create diagram
		private void CreateDiagram(AddFlow addflow)
		{
			// init AddFlow
			addflow.Background = Brushes.LightYellow;
			// Model values set here apply to nodes and links created afterwards, so they must come
			// before the nodes and links below.
			addflow.NodeModel.Stroke = Brushes.Navy;
			// The gradient brush is parsed from XAML text, and the cast returns null if the markup
			// is not a Brush.
			addflow.NodeModel.Fill = XamlReader.Load(XmlReader.Create(new StringReader("<LinearGradientBrush xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' StartPoint='0,0' EndPoint='1,1'><LinearGradientBrush.GradientStops><GradientStop Color='White' Offset='0' /><GradientStop Color='LightBlue' Offset='1' /></LinearGradientBrush.GradientStops></LinearGradientBrush>"))) as Brush;
			addflow.LinkModel.Stroke = Brushes.Navy;
			addflow.LinkModel.LineStyle = LineStyle.Bezier;
			
			// create nodes
			Node dev = new Node(36, 249, 106.5, 48, "Development", addflow);
			Node alp = new Node(309, 250.5, 96, 48, "Alpha tests", addflow);
			Node des = new Node(201, 61.5, 81, 64.5, "Design phase", addflow);
			Node bet = new Node(310.5, 432, 112.5, 49.5, "Beta tests", addflow);
			Node rel = new Node(43.5, 453, 111, 45, "Release", addflow);

			addflow.AddNode(dev);
			addflow.AddNode(alp);
			addflow.AddNode(des);
			addflow.AddNode(bet);
			addflow.AddNode(rel);
	
			// create links
			Link link = AddLink(addflow, dev, alp, "End");
			// Index 1 and 2 are the interior control points of the Bezier line, between the origin
			// and destination ends.
			link.SetPoint(new Point(177, 228), 1);
			link.SetPoint(new Point(260, 228), 2);
			// A link whose origin and destination are the same node needs explicit control points,
			// or the loop would have no visible size.
			link = AddLink(addflow, des, des, "Test");
			link.SetPoint(new Point(331.5, 21), 1);
			link.SetPoint(new Point(195, 7.5), 2);
			link = AddLink(addflow, alp, dev, "Problem");
			link.SetPoint(new Point(250, 300), 1);
			link.SetPoint(new Point(213, 300), 2);
			link = AddLink(addflow, alp, bet, "Stable");
			link.SetPoint(new Point(351, 320), 1);
			link.SetPoint(new Point(324, 320), 2);
			AddLink(addflow, bet, rel, "Work");
			AddLink(addflow, rel, dev, "new features");
			link = AddLink(addflow, rel, rel, "bug");
			link.SetPoint(new Point(175.5, 564), 1);
			link.SetPoint(new Point(58.5, 586.5), 2);
			link = AddLink(addflow, des, dev, "Development decision");
			link.SetPoint(new Point(120, 153), 1);
			link.SetPoint(new Point(130, 153), 2);
			link = AddLink(addflow, alp, alp, "bug");
			link.SetPoint(new Point(420, 200), 1);
			link.SetPoint(new Point(280, 200), 2);
			link = AddLink(addflow, bet, bet, "bug");
			link.SetPoint(new Point(480, 408), 1);
			link.SetPoint(new Point(409.5, 366), 2);
			link = AddLink(addflow, alp, dev, "new ideas");
			link.SetPoint(new Point(270, 370), 1);
			link.SetPoint(new Point(250, 370), 2);
			link = AddLink(addflow, bet, dev, "Design problem");
			// LineStyle is set on this one link only, overriding the Bezier style from LinkModel.
			link.LineStyle = LineStyle.Spline;
			link.Stroke = Brushes.Orange;
			link.SetPoint(new Point(255, 396), 1);
			link.SetPoint(new Point(169.5,357), 2);
		}
		
		private Link AddLink(AddFlow addflow, Node org, Node dst, string text)
		{
			Link link = new Link(org, dst, text, addflow);
			addflow.AddLink(link);
			return link;
		}
		#endregion
		#endregion
	}
}

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Xml;
using Norritia.WPF.Flow;
using Norritia.WPF.Geometries;

using System.Windows.Markup;

namespace DemoFlow
{
	public partial class ExportXaml : Page
	{
		public ExportXaml()
		{
			InitializeComponent();
			// The template is applied at once so nodes can be added during construction.
			addflow.ApplyTemplate();
			CreateDiagram();
		}

		void CommandExportOnClick(object sender, RoutedEventArgs args)
		{
            ExportToXaml();
		}

		void CreateDiagram()
		{
			addflow.NodeModel.Foreground = System.Windows.Media.Brushes.Navy;
			addflow.NodeModel.TextMargin = new Thickness(5);
			addflow.LinkModel.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry(LinkArrowStyle.OpenedArrow, 8, 8);
			addflow.LinkModel.ArrowGeometryMid = PredefinedGeometry.GetLinkArrowGeometry(LinkArrowStyle.Arrow, 6, 6);
			Node node = new Node(100, 20, 80, 70, "Ellipse", addflow);
			addflow.AddNode(node);
			node.Fill = Brushes.LightYellow;
			node.TextPosition = TextPosition.CenterBottom;
			node.ImagePosition = ImagePosition.CenterMiddle;

			node = new Node(300, 25, 60, 60, "or", addflow);
			addflow.AddNode(node);
			node.Geometry = PredefinedGeometry.GetNodeGeometry(NodeShapeStyle.Decision);
			node.Fill = Brushes.LightSkyBlue;

			node = new Node(100, 300, 80, 80, "Document", addflow);
			addflow.AddNode(node);
			node.Geometry = PredefinedGeometry.GetNodeGeometry(NodeShapeStyle.Document);
			node.Fill = Brushes.Gold;

			// The array follows item order, so index 0 is "Ellipse", 1 is "or" and 2 is
			// "Document".
			Node[] nodes = this.addflow.Items.OfType<Node>().ToArray();
			Link link = new Link(nodes[1], nodes[2], "link2", addflow);
			addflow.AddLink(link);
			link.AddPoint(new System.Windows.Point(330, 250));
			link.ArrowGeometryDst = PredefinedGeometry.GetLinkArrowGeometry(LinkArrowStyle.Arrow2, 8, 8);
			link = new Link(nodes[0], nodes[1], "link1", addflow);
			addflow.AddLink(link);
		}

		void ExportToXaml()
		{
			DrawingGroup componentdrawing = new DrawingGroup();

			// Every child of the visual is assumed to be a DrawingVisual; any other type would
			// throw a cast error here.
			foreach (DrawingVisual dv in addflow.Visual.Children)
			{
				//Create a Drawing
				DrawingGroup drawingnode = VisualTreeHelper.GetDrawing(dv);
				if (drawingnode != null)
				{
					// Append reopens the drawing for adding content while keeping what it already
					// holds; the content is added when the context is closed.
					DrawingContext dc = drawingnode.Append();
					//Get all drawings in the same drawingvisual
					//Traverse all visual children and get the drawing for each visual child
					foreach (var child in dv.Children)
					{
						dc.DrawDrawing(VisualTreeHelper.GetDrawing((Visual)child));
					}
					dc.Close();
					componentdrawing.Children.Add(drawingnode);
				}
			}

			Image image1 = new Image();
			image1.Stretch = Stretch.Uniform;
			
			DrawingImage drawingImage = new DrawingImage();
			drawingImage.Drawing = componentdrawing;
			
			image1.Source = drawingImage;

			//Write the Control as Xaml to the Xmlwriter
			XmlTextWriter textWriter = new XmlTextWriter("ExportedDiagram.xaml", null);

			// The file goes in the current working directory and is replaced each time.
			XamlWriter.Save(image1, textWriter);
			
			textWriter.Close();

			//Load the Xaml File back in Memory
			using (FileStream filestream1 = new FileStream("ExportedDiagram.xaml", FileMode.Open))
			{
				// The result is null if the root element read back is not an Image.
				Image image2 = XamlReader.Load(filestream1) as Image;

				//Display it somewhere...
				XAMLView.Content = image2;
			}
		}
	}
}

/*
 * Builds a demo diagram once the page has loaded. It sets link arrow shapes, then adds three
 * nodes: one drawn with a path geometry, one with a drawn image, and one with a shape taken from
 * the "France" style. It links the first and third nodes and then draws extra shapes straight into
 * the control's visuals.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using Norritia.WPF.Flow;

namespace DemoFlow
{
	public partial class CustomDrawings : Page
	{
		public CustomDrawings()
		{
			InitializeComponent();
			Loaded += CustomDrawings_Loaded;
		}

		void CustomDrawings_Loaded(object sender, RoutedEventArgs e)
		{
			CreateDiagram(addflow);
		}

		void CreateDiagram(AddFlow addflow)
		{
			// The model holds the arrow shapes for links. They are set here, before the link below
			// is created.
			addflow.LinkModel.ArrowGeometryDst = Geometry.Parse("M3,4L0,0 12,4 0,8z");
			addflow.LinkModel.ArrowGeometryOrg = Geometry.Parse("M 4 0 A 3 2 0 0 1 4 4 A 3 2 0 0 1 4 0");
			addflow.LinkModel.ArrowGeometryMid = Geometry.Parse("M0,0 8,4 0,8 Z");

			string strcustomgeo = "M 0,0 L 75,0 L 100, 25 L 100,90 L 25,100 C 0,25 50,50 0,0 Z";
			Geometry customgeo = Geometry.Parse(strcustomgeo);

			Node node1 = new Node(100, 100, 120, 80, "I am a node", addflow);
			addflow.AddNode(node1);
			node1.Geometry = customgeo;
			node1.Fill = Brushes.CornflowerBlue;

			Node node2 = new Node(400, 100, 120, 120, "I am a node too", addflow);
			addflow.AddNode(node2);
			node2.Stroke = Brushes.LightGray;
			node2.Fill = Brushes.Transparent;
			node2.Image = GetGeometryImage();
			node2.Geometry = new RectangleGeometry(new Rect(0,0,64,64));
			node2.TextPosition = TextPosition.CenterBottom;
			node2.ImageMargin = new Thickness(0,0,0,20);

			Node node3 = new Node(300, 250, 120, 120, "", addflow);
			addflow.AddNode(node3);
			System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
			path.Style = this.FindResource("France") as Style;
			// Clone gives a separate geometry, so the Transform set below leaves the Data of the
			// styled path alone.
			Geometry geometry = path.Data.Clone();
			Rect rect = geometry.Bounds;
			// Shifts the shape so its bounding box starts at (0,0). For example, bounds with Left
			// 10 and Top 20 give a translation of (-10,-20).
			geometry.Transform = new TranslateTransform(- rect.Left, - rect.Top);
			node3.Tooltip = "This is France";
			node3.Geometry = geometry;
			node3.Fill = Brushes.Yellow;

			Link l = new Link(node1, node3, null, addflow);
			addflow.AddLink(l);

			JustAddAVisual();
		}

		void JustAddAVisual()
		{
			DrawingVisual drawingVisual = new DrawingVisual();
			DrawingContext drawingContext = drawingVisual.RenderOpen();
			Pen pen = new Pen(Brushes.Red, 2);
			drawingContext.DrawRectangle(Brushes.LightBlue, pen, new Rect(70, 300, 100, 100));
			pen.DashStyle = System.Windows.Media.DashStyles.Dash;
			drawingContext.DrawLine(pen, new Point(70, 300), new Point(200, 350));
			drawingContext.DrawLine(pen, new Point(170, 300), new Point(40, 350));
			Typeface typeface = new Typeface("Arial");
			SolidColorBrush textBrush = new SolidColorBrush(Colors.Green);
			FormattedText ft = new FormattedText("I am not a node!\rI am just a visual.", System.Globalization.CultureInfo.InvariantCulture, System.Windows.FlowDirection.LeftToRight, typeface, 12, textBrush);
			drawingContext.DrawText(ft, new Point(72, 360));
			drawingContext.Close();

			// The visual joins the control's visual children instead of going through AddNode, so
			// it is drawn with the diagram but is no Node or Link.
			addflow.Visual.Children.Add(drawingVisual);
		}

		static ImageSource GetGeometryImage()
		{
			EllipseGeometry eg = new EllipseGeometry(new Point(50, 50), 45, 20);
			EllipseGeometry eg2 = new EllipseGeometry(new Point(50, 50), 20, 45);
			// GeometryGroup fills with the even-odd rule by default, so the middle where the two
			// ellipses overlap stays unfilled.
			GeometryGroup g = new GeometryGroup();
			g.Children.Add(eg);
			g.Children.Add(eg2);
			var di = new DrawingImage(
				new GeometryDrawing
				{
					Geometry = g,
					Brush = new LinearGradientBrush(Colors.Blue, Color.FromRgb(204, 204, 255), new Point(0, 0), new Point(1, 1)),
					Pen = new Pen(Brushes.Black , 10)
				});
			// Freezing makes the image read-only, so it needs no change tracking and can be
			// shared.
			di.Freeze();
			return di;
		}
	}
}

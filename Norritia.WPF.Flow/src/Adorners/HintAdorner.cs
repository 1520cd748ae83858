using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using System.Xml;
using Norritia.WPF.Flow;

namespace Adorners
{
	internal partial class HintAdorner : Adorner
	{
		private Canvas canvas;

		private VisualCollection visuals;

		internal HintAdorner(AddFlow addFlow) : base((UIElement)addFlow)
		{
			this.canvas = new Canvas();
			this.visuals = new VisualCollection(this);
			this.visuals.Add(this.canvas);
			TextBlock textBlock = new TextBlock(new Italic(new Run(this.GetHintText())));
			textBlock.Opacity = 0.7;
			textBlock.FontSize = 12.0;
			// The foreground brush is parsed from XAML text held in the embedded resources.
			textBlock.Foreground = (XamlReader.Load(XmlReader.Create(new StringReader(EmbeddedResources.ez(970)))) as Brush);
			this.canvas.Children.Add(textBlock);
			Random random = new Random();
			// The horizontal offset is random, between 0 and 10.
			Canvas.SetLeft(textBlock, 10.0 * random.NextDouble());
			Canvas.SetTop(textBlock, 0.0);
		}

		/// <summary>
		/// The evaluation notice, read through FlowResources, whose base name and key come from
		/// the hidden string table; while that table and the resources are absent the lookup
		/// throws, as the brush read from ez(970) does.
		/// </summary>
		private string GetHintText()
		{
			return FlowResources.Evaluation;
		}

		protected override int VisualChildrenCount
		{
			get
			{
				return this.visuals.Count;
			}
		}

		protected override Visual GetVisualChild(int index)
		{
			return this.visuals[index];
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			this.canvas.Arrange(new Rect(finalSize));
			return finalSize;
		}
	}
}

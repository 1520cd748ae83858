/*
 * A square or round pin on a node: its size, brushes and shape come from the node's AddFlow when
 * it is built. Hovering the pin marks it as AddFlow's HitPin and grows it by one unit on each
 * side. Dragging it with the left button starts link drawing through a LinkDrawAdorner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Adorners;

namespace Norritia.WPF.Flow
{
	public class Pin : ContentControl
	{
		private Node node;

		private int index;

		private Point position;

		private bool isIn;

		private bool isOut;

		public Pin(Node node)
		{
			// Pins accept links in and out by default.
			this.In = true;
			this.Out = true;
			this.Node = node;
			if (this.Node != null && this.Node.AddFlow != null)
			{
				AddFlow addFlow = this.Node.AddFlow;
				this.Width = addFlow.PinSize;
				this.Height = addFlow.PinSize;
				this.BorderBrush = addFlow.PinStroke;
				this.Background = addFlow.PinFill;
				PinShape pinShape;
				// Circle gives an Ellipse and Square gives a Rectangle as Content; any other shape
				// leaves Content as it is.
				if ((pinShape = addFlow.PinShape) != PinShape.Circle)
				{
					if (pinShape == PinShape.Square)
					{
						this.Content = new Rectangle();
					}
				}
				else
				{
					this.Content = new Ellipse();
				}
			}
			this.SizeChanged += new SizeChangedEventHandler(this.Pin_SizeChanged);
		}

		/// <summary>
		/// Copies the pin's size and brushes into its shape, so that later changes to the pin show
		/// up on the drawn shape.
		/// </summary>
		private void Pin_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (this.Node != null && this.Node.AddFlow != null)
			{
				Shape shape = this.Content as Shape;
				shape.Width = this.Width;
				shape.Height = this.Height;
				shape.Stroke = this.BorderBrush;
				shape.Fill = this.Background;
			}
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			if (this.Node != null)
			{
				AddFlow addFlow = this.Node.AddFlow;
				if (addFlow != null)
				{
					addFlow.HitPin = this;
					addFlow.IsMouseOverPin = true;
					// The matching OnMouseLeave calls Grow(-1), so the pin goes back to its
					// earlier size and place.
					this.Grow(1.0);
				}
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (this.Node != null)
			{
				AddFlow addFlow = this.Node.AddFlow;
				if (addFlow != null)
				{
					addFlow.HitPin = null;
					addFlow.IsMouseOverPin = false;
					this.Grow(-1.0);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (this.Node == null || this.Node.AddFlow == null)
			{
				return;
			}
			// Only a pin marked Out can start a link; In is not checked here.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				AddFlow addFlow = this.Node.AddFlow;
				if (this.Out)
				{
					AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(addFlow);
					if (adornerLayer != null)
					{
						LinkDrawAdorner adorner = new LinkDrawAdorner(addFlow, this.Node, this);
						if (adorner != null)
						{
							adornerLayer.Add(adorner);
							addFlow.IsCreatingLink = true;
						}
					}
				}
			}
		}

		public Node Node
		{
			get
			{
				return this.node;
			}
			internal set
			{
				this.node = value;
			}
		}

		public int Index
		{
			get
			{
				return this.index;
			}
			internal set
			{
				this.index = value;
			}
		}

		public Point Position
		{
			get
			{
				return this.position;
			}
			internal set
			{
				this.position = value;
			}
		}

		public bool In
		{
			get
			{
				return this.isIn;
			}
			set
			{
				this.isIn = value;
			}
		}

		public bool Out
		{
			get
			{
				return this.isOut;
			}
			set
			{
				this.isOut = value;
			}
		}

		/// <summary>
		/// Position is in percent of the node bounds and is rotated with the node's angle about the
		/// centre of the bounds. For example, bounds at (0, 0) sized 200 by 100 with Position (50, 50)
		/// give (100, 50) before rotation.
		/// </summary>
		internal Point GetAnchorPoint()
		{
			Rect bounds = this.Node.Bounds;
			Point transformOrigin = BorderPointExtractor.GetCenter(bounds);
			double rotationAngle = this.Node.RotationAngle;
			double pX = bounds.Left + bounds.Width / 100.0 * this.Position.X;
			double pY = bounds.Top + bounds.Height / 100.0 * this.Position.Y;
			return BorderPointExtractor.RotatePoint(new Point(pX, pY), transformOrigin, rotationAngle);
		}

		/// <summary>
		/// Keeps the centre fixed: an 8 by 8 pin at left 10 with an amount of 1 becomes 10 by 10 at
		/// left 9.
		/// </summary>
		private void Grow(double amount)
		{
			this.Width += 2.0 * amount;
			this.Height += 2.0 * amount;
			Canvas.SetLeft(this, Canvas.GetLeft(this) - amount);
			Canvas.SetTop(this, Canvas.GetTop(this) - amount);
		}
	}
}

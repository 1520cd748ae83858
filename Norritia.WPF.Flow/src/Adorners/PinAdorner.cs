/*
 * Shows a node's connection pins as children of a canvas on the adorner layer. When the node has a
 * PinsLayout, it rebuilds node.Pins with one Pin per layout entry and refreshes their positions.
 * Otherwise, unless a link is being drawn, it shows one pin at the node's centre, and that pin is
 * not added to node.Pins.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Norritia.WPF.Flow;

namespace Adorners
{
	internal class PinAdorner : Adorner
	{
		private Canvas canvas;

		private VisualCollection visuals;

		private Pin pin;

		private Node node;

		internal PinAdorner(AddFlow addFlow, Node node) : base(addFlow)
		{
			this.Node = node;
			this.canvas = new Canvas();
			this.visuals = new VisualCollection(this);
			this.visuals.Add(this.canvas);
			// Any earlier pin list is dropped, so a node without a layout ends up with null Pins.
			node.Pins = null;
			if (node.PinsLayout != null)
			{
				node.Pins = new List<Pin>();
				for (int i = 0; i < node.PinsLayout.Count; i++)
				{
					Pin pin = new Pin(node);
					pin.Position = node.PinsLayout[i];
					pin.Index = i;
					node.Pins.Add(pin);
					this.canvas.Children.Add(pin);
				}
				// Showing pins changes nothing that is saved, so the changed flag that the bound link
				// ends set is put back.
				bool isChanged = addFlow.IsChanged;
				this.Node.RefreshPinPositions();
				addFlow.IsChanged = isChanged;
				return;
			}
			if (!addFlow.IsCreatingLink)
			{
				Pin pin2 = new Pin(node);
				// Position is given in percent of the bounds, so (50, 50) is the centre of the
				// node.
				pin2.Position = new Point(50.0, 50.0);
				pin2.Index = 0;
				this.canvas.Children.Add(pin2);
				this.pin = pin2;
				Point point = this.pin.GetAnchorPoint();
				// The pin is offset by half its size, so that its centre sits on the anchor point.
				Canvas.SetLeft(this.pin, point.X - this.pin.Width / 2.0);
				Canvas.SetTop(this.pin, point.Y - this.pin.Height / 2.0);
			}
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
	}
}

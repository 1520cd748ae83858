/*
 * Collects a templated control's numbered Pin parts into a list when the template is applied,
 * giving each pin the owning node and diagram and a default style if it has none. Helper methods
 * then map a point in the diagram to an in or out pin, either the pin whose centre is nearest or
 * the first pin whose bounds contain the point. All pin positions are converted into the diagram
 * visual's coordinates. The constructor stores the diagram and node, so it must run before
 * OnApplyTemplate reads them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Norritia.WPF.Flow
{
	public class Connector : Control
	{
		static Connector()
		{
			// Makes the theme style keyed by this type apply, and that style supplies the template
			// holding the pin parts.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Connector), new FrameworkPropertyMetadata(typeof(Connector)));

		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Try to find the pins
			Grid gridPins = this.GetTemplateChild(global::A.h.cq(1)) as Grid;
			if (gridPins != null)
			{
				// Get pins
				int i = 0;
				// The node's pin style takes precedence; otherwise a style resource is looked up
				// from the diagram host.
				Style styleDefault = m_node.m_pinStyle != null ? m_node.m_pinStyle : m_diagram.m_host.FindResource(global::A.h.cq(20)) as Style;
				// Clearing first keeps a reapplied template from adding the same pins twice.
				m_lstPins.Clear();

				// Parts are read by consecutive index from 0, and the first missing index ends the
				// scan, so a gap at 2 leaves pins 3 and up uncollected.
				while (true)
				{
					string partName = global::A.h.cq(37) + i.ToString();
					Pin pin = this.GetTemplateChild(partName) as Pin;
					
					if (pin == null)
						break;

					pin.m_node = m_node;
					pin.m_diagram = m_diagram;
					
					try
					{
						// Only unstyled pins get the default, so a style set on a pin is kept.
						if (pin.Style == null)
						{
							pin.Style = styleDefault;
						}
					}
					catch
					{
					}

					m_lstPins.Add(pin);

					i++;
				}
			}
		}

		private List<Pin> m_lstPins = new List<Pin>();
		internal Style m_styleDefault;

		public List<Pin> Pins
		{
			get
			{
				return m_lstPins;
			}
		}

		#region Pin Utilities Methods

		/// <summary>
		/// With bGood true the point must lie inside a pin's bounds; with it false the nearest
		/// centre wins at any distance.
		/// </summary>
		internal Pin FindNearestPinOut(Diagram diagram, Point pt, bool bGood)
		{
			if (!bGood)
			{
				return FindNearestPinOutNoGood(diagram, pt);
			}

			return FindNearestPinOutGood(diagram, pt);
		}
		internal Pin FindNearestPinIn(Diagram diagram, Point pt, bool bGood)
		{
			if (!bGood)
			{
				return FindNearestPinInNoGood(diagram, pt);
			}

			return FindNearestPinInGood(diagram, pt);
		}

		private Pin FindNearestPinOutNoGood(Diagram diagram, Point pt)
		{
			Pin pinBest = null;
			// Starting at infinity means the first out pin is always taken, so null is returned
			// only when there are no out pins.
			double dDist = Double.PositiveInfinity;

			foreach (Pin pin in this.Pins)
			{
				if (!pin.Out)
					continue;

				Point pt2 = Connector.GetPinPosition(pin, diagram);

				// Squared distance orders pins the same as true distance without a square root,
				// e.g. a centre at (3,4) from (0,0) gives 25.
				double dDist2 = (pt2.X - pt.X) * (pt2.X - pt.X) + (pt2.Y - pt.Y) * (pt2.Y - pt.Y);
				// Strict less-than keeps the earlier pin on a tie.
				if (dDist2 < dDist)
				{
					dDist = dDist2;
					pinBest = pin;
				}
			}

			return pinBest;
		}

		private Pin FindNearestPinInNoGood(Diagram diagram, Point pt)
		{
			Pin pinBest = null;
			double dDist = Double.PositiveInfinity;

			foreach (Pin pin in this.Pins)
			{
				if (!pin.In)
					continue;

				Point pt2 = Connector.GetPinPosition(pin, diagram);

				double dDist2 = (pt2.X - pt.X) * (pt2.X - pt.X) + (pt2.Y - pt.Y) * (pt2.Y - pt.Y);
				if (dDist2 < dDist)
				{
					dDist = dDist2;
					pinBest = pin;
				}
			}

			return pinBest;
		}

		private Pin FindNearestPinOutGood(Diagram diagram, Point pt)
		{
			Pin pinBest = null;

			foreach (Pin pin in this.Pins)
			{
				if (!pin.Out)
					continue;

				Rect rcPin = GetPinBounds(pin, diagram);
				// When bounds overlap, the earlier pin in the list is returned.
				if (rcPin.Contains(pt))
				{
					pinBest = pin;
					break;
				}
			}

			return pinBest;
		}

		private Pin FindNearestPinInGood(Diagram diagram, Point pt)
		{
			Pin pinBest = null;

			foreach (Pin pin in this.Pins)
			{
				if (!pin.In)
					continue;

				Rect rcPin = GetPinBounds(pin, diagram);
				if (rcPin.Contains(pt))
				{
					pinBest = pin;
					break;
				}
			}

			return pinBest;
		}

		#endregion

		#region Connector Utilities Methods

		internal Rect GetConnectorBounds()
		{
			// Starting from Empty, the first union yields that pin's bounds; with no pins the
			// result stays Empty.
			Rect rcRes = Rect.Empty;

			foreach (Pin pin in this.Pins)
			{
				Rect rcPin = Connector.GetPinBounds(pin, m_diagram);
				rcRes.Union(rcPin);
			}

			return rcRes;
		}

		#endregion

		#region Position & Clipping Methods

		internal static Point GetPinPosition(Pin pin, Diagram diagram)
		{
			// Centre in the pin's own coordinates, e.g. a 10 by 6 pin gives (5,3).
			Point pointToTranslate = new Point(pin.ActualWidth / 2, pin.ActualHeight / 2);

			// get the transform between Pin object and diagram

			GeneralTransform transform = pin.TransformToVisual(diagram.Visual);

			// transform the point from Pin coordinates to Diagram

			//coordinates, and return the result

			return transform.Transform(pointToTranslate);
		}
		internal static Rect GetPinBounds(Pin pin, Diagram diagram)
		{
			// TransformBounds returns the axis-aligned box around the transformed rectangle, so a
			// rotated pin's box can be larger than the pin.
			Rect rect = new Rect(0, 0, pin.ActualWidth, pin.ActualHeight);
			GeneralTransform transform = pin.TransformToVisual(diagram.Visual);

			return transform.TransformBounds(rect);
		}

		#endregion

        
		private Diagram m_diagram;
		private Node m_node;

		public Connector(Diagram diagram, Node node)
		{
			m_diagram = diagram;
			m_node = node;

			// The rotation pivots at half the width and height of the node's visual bounds.
			Rect rc = m_node.GetVisualBounds();
			Point ptCenter = new Point(rc.Width / 2, rc.Height / 2);

			this.RenderTransform = new System.Windows.Media.RotateTransform(m_node.RotationAngle, ptCenter.X, ptCenter.Y);
		}
	}
}

/*
 * Wraps one private Point field behind a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Adorners
{
	internal class PositionHolder
	{
		private Point position;

		public PositionHolder()
		{
		}
	}
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Norritia.Silverlight.Flow;
using Norritia.Silverlight.Flow.Layout;
using System.Windows.Media.Effects;

namespace DemoFlow
{
    public static class Helpers
    {
        /// <summary>
        /// This method print a diagram using its bounding rectangle.
        /// In addition margins are also set.
        /// </summary>
        public static void PrintDiagram(AddFlow addflow, string name)
        {
            // With IsBoundingRect the printed area is the bounding box of the diagram's items, not
            // the whole control, with a 40-unit margin on every side.
            PrintFlow printFlow = new PrintFlow();
            printFlow.IsBoundingRect = true;
            printFlow.Margins = new Thickness(40, 40, 40, 40);
            printFlow.Print(addflow, name);
        }

        /// <summary>
        /// Add a glow of the given color around a control.
        /// </summary>
        internal static void AddGlow(Control item, double glowSize, Color glowColor)
        {
            DropShadowEffect effect = new DropShadowEffect();
            effect.Color = glowColor;
            effect.BlurRadius = glowSize;
            // A depth of 0 centres the shadow under the control, so it shows as a glow on every
            // side.
            effect.ShadowDepth = 0;
            effect.Opacity = 0.7;
            item.Effect = effect;
        }

        /// <summary>
        /// Remove any glow around the specified control.
        /// </summary>
        internal static void RemoveGlow(Control item)
        {
            item.Effect = null;
        }
    }
}

/*
 * Prints an AddFlow diagram scaled to fit a single page. Print keeps the control in a field and
 * starts a PrintDocument. BeginPrint optionally adds a dashed bounding rectangle and saves the
 * render transforms of the control and each child in an attached property. PrintPage then applies
 * a shared margin offset to the children and a scale to the control, and EndPrint removes the
 * rectangle and puts the saved transforms back. The handlers depend on this order: EndPrint can
 * only restore what BeginPrint saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Printing;
using System.Windows.Shapes;

using Norritia.Silverlight.Flow;
using Norritia.AlgoFlow;

namespace DemoFlow
{
	public class PrintFlow
    {
        /// <summary>
        /// An attached property lets each element carry its own saved transform without a separate
        /// lookup table.
        /// </summary>
        private static readonly DependencyProperty SavedRenderTransformProperty =
          DependencyProperty.RegisterAttached("SavedRenderTransform",
                                              typeof(Transform), typeof(PrintFlow), new PropertyMetadata(null));

        public Thickness Margins { get; set; }
        public bool IsBoundingRect { get; set; }

        public static Transform GetSavedRenderTransform(DependencyObject item)
        {
            if (item == null) return null;
            return (Transform)item.GetValue(SavedRenderTransformProperty);
        }

        public static void SetSavedRenderTransform(DependencyObject item, Transform value)
        {
            if (item != null) item.SetValue(SavedRenderTransformProperty, value);
        }
        public PrintFlow()
        {
            this.Margins = new Thickness(0, 0, 0, 0);
            this.IsBoundingRect = true;
        }

        public void Print(AddFlow addflow, string name)
        {
            this.addflow = addflow;

            PrintDocument pd = new PrintDocument();
            pd.BeginPrint += new EventHandler<BeginPrintEventArgs>(pd_BeginPrint);
            pd.PrintPage += new EventHandler<PrintPageEventArgs>(pd_PrintPage);
            pd.EndPrint += new EventHandler<EndPrintEventArgs>(pd_EndPrint);
            pd.Print(name);
        }

        void pd_BeginPrint(object sender, BeginPrintEventArgs e)
        {
            if (this.IsBoundingRect)
            {
                this.rectangle = new Rectangle
                {
                    Fill = new SolidColorBrush(Colors.Transparent),
                    Stroke = new SolidColorBrush(Colors.Blue),
                    StrokeDashArray = new DoubleCollection { 1, 2 }
                };
                this.addflow.Children.Add(this.rectangle);
            }
            // The rectangle is added before the children are walked, so its transform is saved and
            // later restored along with the others.
            SetSavedRenderTransform(this.addflow, this.addflow.RenderTransform);
            var children = this.addflow.Children.OfType<UIElement>();
            foreach (var child in children)
            {
                SetSavedRenderTransform(child, child.RenderTransform);
            }
        }

        void pd_EndPrint(object sender, EndPrintEventArgs e)
        {
            if (this.IsBoundingRect)
            {
                this.addflow.Children.Remove(this.rectangle);
            }
            var children = this.addflow.Children.OfType<UIElement>();
            foreach (var child in children)
            {
                child.RenderTransform = GetSavedRenderTransform(child);
            }
            this.addflow.RenderTransform = GetSavedRenderTransform(this.addflow);
        }

        void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            double width = e.PrintableArea.Width - this.Margins.Left - this.Margins.Right;
            double height = e.PrintableArea.Height - this.Margins.Top - this.Margins.Bottom;
            double x = this.addflow.Origin.X + this.addflow.Extent.Width;
            double y = this.addflow.Origin.Y + this.addflow.Extent.Height;
            // The larger scale that still fits both dimensions. For example, a 800 by 1000 area
            // with zero margins and a far diagram corner at 400 by 250 gives min(2, 4) = 2.
            double ratio = Math.Min(width / x, height / y);
            if (this.IsBoundingRect)
            {
                this.rectangle.Width = x;
                this.rectangle.Height = y;
                Canvas.SetLeft(this.rectangle, 0);
                Canvas.SetTop(this.rectangle, 0);
            }
            TranslateTransform translateTransform = new TranslateTransform();
            // The offset is divided by the ratio because the scale applied to the control
            // multiplies it again. A left margin of 20 at ratio 2 becomes a translation of 10,
            // which prints as 20.
            translateTransform.X = this.Margins.Left / ratio;
            translateTransform.Y = this.Margins.Top / ratio;
            var children = this.addflow.Children.OfType<UIElement>();
            foreach (var child in children)
            {
                child.RenderTransform = translateTransform;
            }
            ScaleTransform scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = ratio;
            scaleTransform.ScaleY = ratio;
            this.addflow.RenderTransform = scaleTransform;
            e.PageVisual = this.addflow;
            // Only one page is produced, so a diagram too large for the page is shrunk rather than
            // split.
            e.HasMorePages = false;
        }

        AddFlow addflow;
        Rectangle rectangle;
    }
}

/*
 * Edits an item's text in place: the box is laid over the item's bounds on the adorner's canvas
 * and takes the item's text, font, rotation and alignment. Escape sets the cancelled flag and asks
 * the owning adorner to end the edit without commit. Losing focus while that flag is clear ends
 * the edit with commit. The flag matters because closing the editor can take its focus away, and
 * after an Escape that focus loss must not commit.
 */
using System;
using Norritia.WPF.Flow;
namespace Adorners {
	internal class InPlaceTextBox : System.Windows.Controls.TextBox {
		private InPlaceTextboxAdorner adorner;
		private bool cancelled;
		private Norritia.WPF.Flow.ContentItem contentItem;
		private InPlaceTextBox() {
		}
		internal InPlaceTextBox(InPlaceTextboxAdorner owner, Norritia.WPF.Flow.ContentItem item) {
			cancelled = false;
			ContentItem = item;
			adorner = owner;
			// With no owning diagram the box is neither placed nor styled, and the key and focus
			// handlers below do nothing either.
			if(ContentItem.AddFlow == null) {
				return;
			}
			System.Windows.Rect rect = ContentItem.Bounds;
			// The rotation centre is in the box's local coordinates and is taken from the item's
			// size before inflation and margins; bounds of 100x40 give (50, 20).
			System.Windows.Point center = new System.Windows.Point(rect.Width / 2d, rect.Height / 2d);
			// The rectangle grows by half the stroke plus one on every side, so the box covers the
			// outline; a stroke of 2 turns 100x40 into 104x44.
			rect.Inflate(ContentItem.StrokeThickness / 2d + 1d, ContentItem.StrokeThickness / 2d + 1d);
			rect.X = rect.X + ContentItem.TextMargin.Left;
			rect.Y = rect.Y + ContentItem.TextMargin.Top;
			// The width and height are clamped at zero, because margins wider than the rectangle
			// would otherwise make the size negative.
			rect.Width = System.Math.Max(0d, rect.Width - ContentItem.TextMargin.Left - ContentItem.TextMargin.Right);
			rect.Height = System.Math.Max(0d, rect.Height - ContentItem.TextMargin.Top - ContentItem.TextMargin.Bottom);
			System.Windows.Controls.Canvas.SetLeft(this, rect.Left);
			System.Windows.Controls.Canvas.SetTop(this, rect.Top);
			this.Width = rect.Width;
			this.Height = rect.Height;
			System.Windows.Media.TransformGroup transform = new System.Windows.Media.TransformGroup();
			transform.Children.Add(new System.Windows.Media.RotateTransform(ContentItem.RotationAngle, center.X, center.Y));
			this.RenderTransform = transform;
			this.Name = EmbeddedResources.GetString(678);
			this.AcceptsReturn = true;
			Text = ContentItem.Text;
			this.FontFamily = ContentItem.FontFamily;
			this.FontSize = ContentItem.FontSize;
			this.FontStyle = ContentItem.FontStyle;
			this.FontWeight = ContentItem.FontWeight;
			this.FontStretch = ContentItem.FontStretch;
			this.Foreground = ContentItem.Foreground;
			this.Background = System.Windows.Media.Brushes.White;
			TextWrapping = System.Windows.TextWrapping.Wrap;
			// Left and right text positions align left and right; every other position falls
			// through to centred text.
			switch(ContentItem.TextPosition) {
				case TextPosition.LeftTop:
				case TextPosition.LeftMiddle:
				case TextPosition.LeftBottom:
					TextAlignment = System.Windows.TextAlignment.Left;
					return;
				case TextPosition.RightTop:
				case TextPosition.RightMiddle:
				case TextPosition.RightBottom:
					TextAlignment = System.Windows.TextAlignment.Right;
					return;
			}
			TextAlignment = System.Windows.TextAlignment.Center;
		}
		internal Norritia.WPF.Flow.ContentItem ContentItem {
			get {
				return contentItem;
			}
			set {
				contentItem = value;
			}
		}
		protected override void OnGotFocus(System.Windows.RoutedEventArgs e) {
			base.OnGotFocus(e);
			this.SelectAll();
			CaretIndex = Text.Length;
		}
		protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs args) {
			// The flag is set before EndEdit so that a focus loss coming out of that call does not
			// commit as well.
			if(args.Key == System.Windows.Input.Key.Escape) {
				cancelled = true;
				if(ContentItem != null) {
					if(ContentItem.AddFlow != null) {
						adorner.EndEdit(ContentItem, false);
					}
				}
				return;
			}
		}
		protected override void OnLostFocus(System.Windows.RoutedEventArgs args) {
			base.OnLostFocus(args);
			if(!cancelled) {
				if(ContentItem != null && ContentItem.AddFlow != null) {
					adorner.EndEdit(ContentItem, true);
				}
			}
		}
	}
}

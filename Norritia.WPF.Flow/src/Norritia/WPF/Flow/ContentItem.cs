/*
 * An abstract base for diagram items drawn as a shaped outline holding an image and text;
 * subclasses supply the geometry, location, size, rotation and the BuildGeometry that fits a shape
 * into bounds. Draw renders into a lazily created DrawingVisual: it builds the shape for Bounds,
 * rotates everything about the centre, draws the outline, then the image and the text, clipped to
 * the shape unless clipping is off or the text sits to the right. The layout setters for text
 * trimming, positions and margins call Refresh only when the value changes, while the behaviour
 * flags are plain storage. The edit methods keep the item's IsEditing and the AddFlow's
 * IsInPlaceEditing in step, selection adds and removes a NodeAdorner, and ArrangeCaptions stacks
 * docked captions inside the item with undo recording suspended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Adorners;

namespace Norritia.WPF.Flow
{
    public abstract class ContentItem : Item, IMoveable, ISizeable, IRotatable
    {
        /// <summary>
        /// The shape descriptor handed to BuildGeometry together with the current bounds whenever
        /// the item is drawn.
        /// </summary>
        [Category("Appearance"),
         DefaultValue(null),
         Description("Returns/sets the geometry of the item"),
         Browsable(false)]
        public abstract Geometry Geometry
        {
            get;
            set;
        }

        public abstract Point Location { get; set; }
        public abstract Size Size { get; set; }
        public abstract double RotationAngle { get; set; }

        protected ContentItem()
        {
        }

        #region Properties

        // Image of the item
        [Category("Appearance"),
        Browsable(false),
        DefaultValue(null),
        Description("Returns/sets the image displayed in the ContentItem object")]
        public ImageSource Image
        {
            get
            {
                // Setting Image stores the value without calling Refresh, unlike the layout
                // setters below.
                return this.image;
            }

            set
            {
                this.image = value;
            }
        }

        /// <summary>
        /// Created in OnSelected and released in OnDeselected. It stays null while the item is
        /// unselected or when no adorner layer was found.
        /// </summary>
        internal NodeAdorner contentAdorner;

        // Edit flag
        public bool IsEditing
        {
            get
            {
                return this.isEditing;
            }

            // Setting this directly does not touch AddFlow.IsInPlaceEditing. BeginEdit, EndEdit
            // and CancelEdit set both flags together.
            set
            {
                this.isEditing = value;
            }
        }

        internal Rect StartBounds
        {
            get
            {
                return this.startBounds;
            }

            set
            {
                this.startBounds = value;
            }
        }

        private bool isEditing;
        private ImageSource image;
        private Rect startBounds;

        [Category("Appearance"),
        DefaultValue(TextTrimming.None),
        Description("Returns/sets the string trimming of the text in the node")]
        public TextTrimming TextTrimming
        {
            get
            {
                return this.textTrimming;
            }

            set
            {
                // Refresh runs only on an actual change, so assigning the current value costs
                // nothing.
                if (this.textTrimming != value)
                {
                    this.textTrimming = value;
                    this.Refresh();
                }
            }
        }

        [Category("Appearance"),
        DefaultValue(TextPosition.CenterMiddle),
        Description("Returns/sets the position style of the text of the node")]
        public TextPosition TextPosition
        {
            get
            {
                return this.textPosition;
            }

            set
            {
                if (this.textPosition != value)
                {
                    this.textPosition = value;
                    this.Refresh();
                }
            }
        }

        [Category("Appearance"),
        DefaultValue(ImagePosition.CenterMiddle),
        Description("Returns/sets the picture position in the node")]
        public ImagePosition ImagePosition
        {
            get
            {
                return this.imagePosition;
            }

            set
            {
                if (this.imagePosition != value)
                {
                    this.imagePosition = value;

                    this.Refresh();
                }
            }
        }

        [Category("Appearance"),
        Description("Returns/sets the size of the margins for the image of the node")]
        public Thickness ImageMargin
        {
            get
            {
                return this.imageMargin;
            }

            set
            {
                if (this.imageMargin != value)
                {
                    this.imageMargin = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Follows the ShouldSerializeXxx convention: a margin is written out only when it differs
        /// from the owning AddFlow's NodeModel margin, or from zero when the item has no AddFlow.
        /// For example, with a NodeModel margin of 2 and an item margin of 2, this returns false.
        /// </summary>
        public bool ShouldSerializeImageMargin()
        {
            return (this.AddFlow == null) ?
            (this.ImageMargin != new Thickness(0)) : (this.ImageMargin != this.AddFlow.NodeModel.ImageMargin);
        }

        [Category("Appearance"),
        Description("Returns/sets the size of the margins for the text of the node")]
        public Thickness TextMargin
        {
            get
            {
                return this.textMargin;
            }

            set
            {
                if (this.textMargin != value)
                {
                    this.textMargin = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// The same rule as ShouldSerializeImageMargin, applied to the text margin.
        /// </summary>
        public bool ShouldSerializeTextMargin()
        {
            return (this.AddFlow == null) ?
            (this.TextMargin != new Thickness(0)) : (this.TextMargin != this.AddFlow.NodeModel.TextMargin);
        }

        [Category("Behavior"),
        DefaultValue(true),
        Description("Determines whether the contentItem object can be horizontally moved or not")]
        public bool IsXMoveable
        {
            // The Behavior flags below only store their value: setting one neither refreshes the
            // item nor checks anything here.
            get
            {
                return this.isXMoveable;
            }

            set
            {
                this.isXMoveable = value;
            }
        }

        [Category("Behavior"),
        DefaultValue(true),
        Description("Determines whether the contentItem object can be vertically moved or not")]
        public bool IsYMoveable
        {
            get
            {
                return this.isYMoveable;
            }

            set
            {
                this.isYMoveable = value;
            }
        }

        [Category("Behavior"),
        DefaultValue(true),
        Description("Determines whether the contentItem object can be horizontally resized or not")]
        public bool IsXSizeable
        {
            get
            {
                return this.isXSizeable;
            }

            set
            {
                this.isXSizeable = value;
            }
        }

        [Category("Behavior"),
        DefaultValue(true),
        Description("Determines whether the contentItem object can be vertically resized or not")]
        public bool IsYSizeable
        {
            get
            {
                return this.isYSizeable;
            }

            set
            {
                this.isYSizeable = value;
            }
        }

        [Category("Behavior"),
        DefaultValue(true),
        Description("Determines whether the text of contentItem object can be edited or not")]
        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            set
            {
                this.isEditable = value;
            }
        }

        [Category("Behavior"),
        DefaultValue(true),
        Description("Determines whether the contentItem object can be vertically rotated or not")]
        public bool IsRotatable
        {
            get
            {
                return this.isRotatable;
            }

            set
            {
                this.isRotatable = value;
            }
        }

        [Category("Behavior"),
        DefaultValue(true),
        Description("Determines whether the content of the contentItem object is clipped or not")]
        public bool IsClipContent
        {
            get
            {
                return this.isClipContent;
            }

            set
            {
                this.isClipContent = value;
            }
        }

        /// <summary>
        /// When true, RenderContent stretches the image over the whole margin-reduced content area
        /// instead of placing it at its natural size through ComputeImageBounds.
        /// </summary>
        public bool IsImageSizeFitContentArea
        {
            get
            {
                return this.isImageSizeFitContentArea;
            }
            set
            {
                this.isImageSizeFitContentArea = value;
            }
        }

        private TextPosition textPosition = TextPosition.CenterMiddle;
        private ImagePosition imagePosition = ImagePosition.CenterMiddle;
        private Thickness imageMargin = new Thickness(0);
        private Thickness textMargin = new Thickness(0);
        private bool isXMoveable = true;
        private bool isYMoveable = true;
        private bool isXSizeable = true;
        private bool isYSizeable = true;
        private bool isEditable = true;
        private bool isRotatable = true;
        private bool isClipContent = true;
        private bool isImageSizeFitContentArea = false;
        /// <summary>
        /// Left at default(TextTrimming), which is TextTrimming.None and matches the DefaultValue
        /// attribute.
        /// </summary>
        private TextTrimming textTrimming;
        #endregion

        #region ContentItem Edit Management
        /// <summary>
        /// Does nothing without an AddFlow, or while another in-place edit is already
        /// running, so only one item edits at a time.
        /// </summary>
        public void BeginEdit()
        {
            if (this.AddFlow == null)
                return;
            if (this.AddFlow.IsInPlaceEditing)
                return;

            // When NotifyCurrentItemValidateEditing returns true, no edit is started and no flags
            // change.
            if (this.AddFlow.NotifyCurrentItemValidateEditing(this))
                return;

            // Both flags are set before InvokeEdit, so whatever InvokeEdit runs already sees this
            // item as editing.
            this.IsEditing = true;
            this.AddFlow.IsInPlaceEditing = true;
            this.AddFlow.InvokeEdit(this);
        }

        /// <summary>
        /// Does nothing unless this item is the one editing. Both flags are cleared before
        /// InvokeEndEdit runs.
        /// </summary>
        public void EndEdit()
        {
            if (this.AddFlow == null)
                return;
            if (!this.IsEditing)
                return;

            this.AddFlow.IsInPlaceEditing = false;
            this.IsEditing = false;

            this.AddFlow.InvokeEndEdit();
        }

        /// <summary>
        /// In this class CancelEdit performs exactly the same steps as EndEdit.
        /// </summary>
        public void CancelEdit()
        {
            if (this.AddFlow == null)
                return;
            if (!this.IsEditing)
                return;

            this.AddFlow.IsInPlaceEditing = false;
            this.IsEditing = false;

            this.AddFlow.InvokeEndEdit();
        }
        #endregion

        #region ContentItem Diagram Management
        /// <summary>
        /// At most one adorner per item. GetAdornerLayer returns null when no AdornerLayer sits
        /// above the control, and then nothing is created, so a later selection tries again.
        /// </summary>
        internal override void OnSelected(AddFlow addFlow)
        {
            if (this.contentAdorner == null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(addFlow);

                if (adornerLayer != null)
                {
                    this.contentAdorner = new NodeAdorner(addFlow, this);
                    adornerLayer.Add(this.contentAdorner);
                }
            }
        }

        /// <summary>
        /// If the layer or addFlow is missing, the reference is kept, so a later deselection can
        /// still remove the adorner.
        /// </summary>
        internal override void OnDeselected(AddFlow addFlow)
        {
            if (this.contentAdorner != null)
            {
                if (addFlow != null)
                {
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(addFlow);

                    if (adornerLayer != null)
                    {
                        adornerLayer.Remove(this.contentAdorner);
                        this.contentAdorner = null;
                    }
                }
            }
        }
        #endregion

        #region Geometry
        /// <summary>
        /// Returns the item's shape fitted into bounds. Draw uses it with the item's own geometry,
        /// and the caption drawing adorner uses it on the caption model for its preview.
        /// </summary>
        internal abstract Geometry BuildGeometry(Geometry geometry, Rect bounds);
        #endregion

        #region ContentItem Rendering and Content Management
        /// <summary>
        /// Does nothing until the item belongs to an AddFlow. The visual is created once and
        /// reused, and each RenderOpen replaces its previous drawing.
        /// </summary>
        internal override void Draw()
        {
            if (this.AddFlow == null)
                return;

            if (this.Visual == null)
                this.Visual = new DrawingVisual();

            Rect bounds = this.Bounds;
            Geometry baseGeometry = BuildGeometry(this.Geometry, bounds);

            DrawingContext dc = this.Visual.RenderOpen();

            Point center = BorderPointExtractor.GetCenter(bounds);
            // The rotation pivots on the centre of the bounds, so an angle of 0 is the identity
            // and the item turns in place.
            RotateTransform rotateTransform = new RotateTransform(this.RotationAngle, center.X, center.Y);
            dc.PushTransform(rotateTransform);

            // Draw background and border
            this.DrawOutline(dc, bounds, baseGeometry);

            // Draw text and image; MarginRight text lies outside the outline, so it is not clipped.
            if (this.IsClipContent && this.TextPosition != TextPosition.MarginRight)
            {
                // The clip is pushed inside the rotation, so it turns along with the shape. Each
                // PushClip and PushTransform is matched by a Pop.
                dc.PushClip(baseGeometry);
                this.RenderContent(dc, bounds);
                dc.Pop();
            }
            else
            {
                this.RenderContent(dc, bounds);
            }

            // Pops the rotation pushed above. Close commits the drawing to the visual.
            dc.Pop();
            dc.Close();
        }

        internal void DrawOutline(DrawingContext dc, Rect bounds, Geometry geometry)
        {
            Pen pen = new Pen(this.Stroke, this.StrokeThickness);
            pen.DashStyle = this.DashStyle;
            // Freeze makes the pen unmodifiable, which WPF can render more cheaply.
            pen.Freeze();

            dc.DrawGeometry(this.Fill, pen, geometry);
        }

        private void RenderContent(DrawingContext dc, Rect bounds)
        {
            string text = this.Text;
            ImageSource image = this.Image;

            // nothing to draw
            if (text == string.Empty)
            {
                // Returns early only for exactly empty text with no image. A null Text with no
                // image falls through but draws nothing, because both later blocks skip.
                if (image == null)
                    return;
            }

            // Content bounds
            Rect cbounds = bounds;
            // The content area is shrunk by half the stroke on each side, so it starts at the
            // inner edge of the border. For example, bounds of 100x60 with stroke 2 give an area
            // offset by 1 and sized 98x58.
            cbounds.Inflate(-this.StrokeThickness / 2, -this.StrokeThickness / 2);

            // Draw image first
            if (image != null)
            {
                // evaluate image bounds in margin
                Rect imageBounds = cbounds;
                imageBounds.X += this.ImageMargin.Left;
                imageBounds.Y += this.ImageMargin.Top;
                // Margins larger than the area clamp the size to 0 instead of going negative. For
                // example, a width of 98 with left 60 and right 50 gives 0.
                imageBounds.Width = Math.Max(0, imageBounds.Width - this.ImageMargin.Left - this.ImageMargin.Right);
                imageBounds.Height = Math.Max(0, imageBounds.Height - this.ImageMargin.Top - this.ImageMargin.Bottom);

                // In fit mode the image fills the margin box. Otherwise it keeps the image's own
                // size and is placed inside that box by ImagePosition.
                Rect imageRect = (this.IsImageSizeFitContentArea == true) ? imageBounds : this.ComputeImageBounds(imageBounds, image);

                // A zero-sized image rectangle, for example after the margins collapse the area in
                // fit mode, is not drawn.
                if (imageRect.Width > 0)
                {
                    if (imageRect.Height > 0)
                    {
                        // push a clip otherwise the image is not cropped correctly
                        Geometry geoClip = new RectangleGeometry(cbounds);

                        // The clip is the content rectangle, not the shape, so an image larger
                        // than the area is cut at that rectangle.
                        dc.PushClip(geoClip);
                        dc.DrawImage(image, imageRect);
                        dc.Pop();
                    }
                }
            }

            // Draw text second
            if (!string.IsNullOrEmpty(text))
            {
                // evaluate text bounds in margin
                Rect tbounds = cbounds;
                tbounds.X += this.TextMargin.Left;
                tbounds.Y += this.TextMargin.Top;
                tbounds.Width = Math.Max(0, tbounds.Width - this.TextMargin.Left - this.TextMargin.Right);
                tbounds.Height = Math.Max(0, tbounds.Height - this.TextMargin.Top - this.TextMargin.Bottom);
                // MarginRight moves the text box beside the item, starting at its right border.
                if (this.TextPosition == TextPosition.MarginRight)
                    tbounds.X = bounds.Right + this.TextMargin.Left;

                // since the bounds does not define the real text, we need to evaluate first the real possible text bounds
                FormattedText formattedText = CreateFormattedText(text, tbounds);

                // Only the vertical placement is computed. Horizontal placement comes from the
                // TextAlignment set in CreateFormattedText within MaxTextWidth.
                Rect trect = ComputeTextBounds(tbounds, this.Text, formattedText);

                // we can draw the formattedText of we have a space
                if (trect.Width > 0)
                {
                    if (trect.Height > 0)
                    {
                        // The text is drawn from the top-left of the computed box, and the
                        // FormattedText handles wrapping and alignment inside it.
                        dc.DrawText(formattedText, trect.TopLeft);
                    }
                }

            }

        }


        /// <summary>
        /// Starts from the top-left of bounds with the image's own Width and Height and shifts it
        /// according to ImagePosition. Positions not handled in the switch keep the top-left
        /// corner. For CenterMiddle, bounds (10,10,100,60) and an image of 40x20 give X = 10 + 50 -
        /// 20 = 40 and Y = 10 + 30 - 10 = 30. An image larger than bounds gets negative shifts and
        /// overflows evenly.
        /// </summary>
        internal Rect ComputeImageBounds(Rect bounds, ImageSource image)
        {
            Rect imageRect = bounds;

            // Evaluate image rect top left coordinates according imagePosition
            imageRect.Width = image.Width;
            imageRect.Height = image.Height;

            switch (this.ImagePosition)
            {
                case ImagePosition.LeftMiddle:
                    {
                        imageRect.Y += bounds.Height / 2 - imageRect.Height / 2;
                        break;
                    }
                case ImagePosition.LeftBottom:
                    {
                        imageRect.Y += bounds.Height - imageRect.Height;
                        break;
                    }
                case ImagePosition.RightTop:
                    {
                        imageRect.X += bounds.Width - imageRect.Width;
                        break;
                    }
                case ImagePosition.RightMiddle:
                    {
                        imageRect.X += bounds.Width - imageRect.Width;
                        imageRect.Y += bounds.Height / 2 - imageRect.Height / 2;
                        break;
                    }
                case ImagePosition.RightBottom:
                    {
                        imageRect.X += bounds.Width - imageRect.Width;
                        imageRect.Y += bounds.Height - imageRect.Height;
                        break;
                    }
                case ImagePosition.CenterTop:
                    {
                        imageRect.X += bounds.Width / 2 - imageRect.Width / 2;
                        break;
                    }
                case ImagePosition.CenterMiddle:
                    {
                        imageRect.X += bounds.Width / 2 - imageRect.Width / 2;
                        imageRect.Y += bounds.Height / 2 - imageRect.Height / 2;
                        break;
                    }
                case ImagePosition.CenterBottom:
                    {
                        imageRect.X += bounds.Width / 2 - imageRect.Width / 2;
                        imageRect.Y += bounds.Height - imageRect.Height;
                        break;
                    }
            }

            return imageRect;
        }

        /// <summary>
        /// Adjusts only Y and Height, so X and Width stay those of bounds. Positions not listed
        /// keep the whole bounds, which puts the text at the top.
        /// </summary>
        internal Rect ComputeTextBounds(Rect bounds, string text, FormattedText formattedText)
        {
            Rect textRect = bounds;

            switch (this.TextPosition)
            {
                case TextPosition.LeftMiddle:
                case TextPosition.RightMiddle:
                case TextPosition.CenterMiddle:
                case TextPosition.MarginRight:
                    {
                        // The text is centred vertically but never starts above the top. With top
                        // 0, bottom 60 and a text height of 20, Y = 20; with a text height of 80,
                        // max(-10, 0) gives 0.
                        textRect.Y = Math.Max((textRect.Top + textRect.Bottom - formattedText.Height) / 2, textRect.Top);
                        textRect.Height = formattedText.Height;
                        break;
                    }
                case TextPosition.LeftBottom:
                case TextPosition.RightBottom:
                case TextPosition.CenterBottom:
                    {
                        // The text is aligned to the bottom but clamped to the top. With top 0,
                        // bottom 60 and a height of 20, Y = 40; with a height of 80, Y = 0.
                        textRect.Y = Math.Max(textRect.Bottom - formattedText.Height, textRect.Top);
                        textRect.Height = formattedText.Height;
                        break;
                    }
            }

            return textRect;
        }

        /// <summary>
        /// The text is formatted with the invariant culture and left-to-right flow using the item's
        /// font settings. The width of bounds sets the wrap width, and TextTrimming applies when
        /// the text overflows.
        /// </summary>
        internal FormattedText CreateFormattedText(string text, Rect bounds)
        {
            Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
            FormattedText formattedText = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight, typeface, this.FontSize, this.Foreground);
            formattedText.Trimming = this.TextTrimming;

            // Underline and strikethrough share one decoration collection, so both can apply at
            // once.
            if ((this.FontUnderline == true) || (this.FontStrikethrough == true))
            {
                TextDecorationCollection decorations = new TextDecorationCollection();

                if (this.FontUnderline == true)
                {
                    decorations.Add(TextDecorations.Underline);
                }
                if (this.FontStrikethrough == true)
                {
                    decorations.Add(TextDecorations.Strikethrough);
                }
                formattedText.SetTextDecorations(decorations);
            }

            switch (this.TextPosition)
            {
                case TextPosition.LeftTop:
                case TextPosition.LeftMiddle:
                case TextPosition.LeftBottom:
                // MarginRight text is left-aligned, so it starts right at the box placed beside
                // the item.
                case TextPosition.MarginRight:
                    {
                        formattedText.TextAlignment = TextAlignment.Left;
                        break;
                    }

                case TextPosition.CenterTop:
                case TextPosition.CenterMiddle:
                case TextPosition.CenterBottom:
                    {
                        formattedText.TextAlignment = TextAlignment.Center;
                        break;
                    }
                case TextPosition.RightTop:
                case TextPosition.RightMiddle:
                case TextPosition.RightBottom:
                    {
                        formattedText.TextAlignment = TextAlignment.Right;
                        break;
                    }
            }
            // Both limits are clamped to at least 1, so a content area collapsed to 0 by the
            // margin clamps becomes 1 rather than 0.
            formattedText.MaxTextWidth = Math.Max(1, bounds.Width);
            formattedText.MaxTextHeight = Math.Max(1, bounds.Height);

            return formattedText;
        }
        #endregion

        /// <summary>
        /// Both methods do nothing while the item has no adorner, that is, while it is unselected.
        /// </summary>
        internal void ShowAdorner()
        {
            if (this.contentAdorner != null)
            {
                this.contentAdorner.Show();
            }
        }

        internal void HideAdorner()
        {
            if (this.contentAdorner != null)
            {
                this.contentAdorner.Hide();
            }
        }

        /// <summary>
        /// Lays out docked captions inside the item's stroke like a dock panel. Each caption takes
        /// a strip from the space left over by the captions before it, in the order of Captions.
        /// Example: an item at (0,0), 100x80 with stroke 2, gives an area at (1,1) of 98x78. A Top
        /// caption of height 20 gets 98x20 at (1,1). A following Left caption of width 30 gets
        /// 30x58 at (1,21), and a Fill caption then gets 68x58 at (31,21).
        /// </summary>
        internal void ArrangeCaptions()
        {
            if (AddFlow == null) return;

            bool orgMode = this.AddFlow.TaskManager.SkipUndo;
            // The previous SkipUndo value is saved and restored at the end, so these automatic
            // moves and resizes are not recorded, and a caller that already skips undo keeps doing
            // so.
            this.AddFlow.TaskManager.SkipUndo = true;

            // local rect (not absolute) for captions rect
            double left = 0;
            double right = 0;
            double top = 0;
            double bottom = 0;

            // current thickness will be apply to every captions
            double currentThickness = this.StrokeThickness;

            // evaluate the client position rect (non absolute)
            double x = this.Location.X + currentThickness / 2;
            double y = this.Location.Y + currentThickness / 2;
            double width = this.Size.Width - currentThickness;
            double height = this.Size.Height - currentThickness;

            foreach (Caption caption in this.Captions)
            {
                // Captions with DockStyle.None keep their location and size.
                if (caption.Dock != DockStyle.None)
                {
                    // The docked side keeps the caption's current extent (height for Top and
                    // Bottom, width for Left and Right), while the other side stretches to the
                    // remaining space.
                    double savedCaptionWidth = caption.Size.Width;
                    double savedCaptionHeight = caption.Size.Height;

                    Point location = new Point();
                    Size size = new Size();

                    switch (caption.Dock)
                    {
                        case DockStyle.Top:
                            {
                                // size 
                                size = new Size(Math.Max(0, width - left - right), savedCaptionHeight);

                                // location
                                location = new Point(x + left, y + top);

                                // next
                                top += savedCaptionHeight;
                                break;
                            }
                        case DockStyle.Bottom:
                            {
                                // size  
                                size = new Size(Math.Max(0, width - left - right), savedCaptionHeight);

                                // location
                                location = new Point(x + left, y + height - bottom - savedCaptionHeight);

                                // next
                                bottom += savedCaptionHeight;
                                break;
                            }
                        case DockStyle.Left:
                            {
                                // size 
                                size = new Size(savedCaptionWidth, Math.Max(0, height - top - bottom));

                                // location
                                location = new Point(x + left, y + top);

                                // next
                                left += savedCaptionWidth;
                                break;
                            }
                        case DockStyle.Right:
                            {
                                // size 
                                size = new Size(savedCaptionWidth, Math.Max(0, height - top - bottom));

                                // location
                                location = new Point(x + width - right - savedCaptionWidth, y + top);

                                // next                                    
                                right += savedCaptionWidth;
                                break;
                            }
                        // Fill does not advance the counters, so captions docked after a Fill are
                        // placed as if it took no space and overlap it.
                        case DockStyle.Fill:
                            {
                                // size 
                                size = new Size(Math.Max(0, width - left - right), Math.Max(0, height - top - bottom));

                                // location
                                location = new Point(x + left, y + top);

                                break;
                            }
                    }

                    // Earlier docks can use up all the space: sizes clamp to zero (Size throws on a
                    // negative one) and, on a small item near the edge, the location to the
                    // positive quadrant (Location throws otherwise).
                    caption.Location = new Point(Math.Max(0, location.X), Math.Max(0, location.Y));
                    caption.Size = size;

                }
            }

            // The item is refreshed once after all captions are placed, while SkipUndo is still
            // raised.
            this.Refresh();
            this.AddFlow.TaskManager.SkipUndo = orgMode;
        }
    }

}

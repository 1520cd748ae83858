/*
 * Caption is a content item attached to an owner item, either a node-like ContentItem or a Link,
 * and it joins that owner's Captions list. Every constructor first runs Initialize, which copies a
 * model caption or applies defaults, and then sets Bounds, Text and finally Owner, so the caption
 * joins the owner's list only after its bounds and text are in place. The Owner, Location, Size,
 * RotationAngle, Dock and AnchorPositionOnLink setters always store the new value, but they only
 * do more while the caption belongs to an AddFlow. In that case they submit a task holding the old
 * value when the task manager is recording, refresh the caption, update the selection handles, and
 * either re-arrange the owner's captions, recompute the link anchor or adjust the graph rectangle.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Adorners;

namespace Norritia.WPF.Flow
{
    #region Caption item

   public class Caption : ContentItem
   {
      #region Fields

      /// <summary>
      /// Point on the owning link at the fraction AnchorPositionOnLink, taken from
      /// GetPointPosition. It is recomputed only when Owner or AnchorPositionOnLink changes while
      /// the caption has an AddFlow and a Link owner.
      /// </summary>
      internal Point anchorPoint;
      private Item owner;
      private Geometry geometry;
      private double rotationAngle;
      private DockStyle dock_style;
      /// <summary>
      /// Starts at 0.5, matching the DefaultValue attribute of AnchorPositionOnLink.
      /// </summary>
      private double anchor_position = 0.5;

      #endregion Fields

      #region Constructor

      /// <summary>
      /// Applies the defaults through Initialize(null), which leaves zero bounds, no text and no
      /// owner.
      /// </summary>
      public Caption()
      {
         Initialize(null);
      }

      /// <summary>
      /// The style comes from addflow.CaptionModel, or from the defaults when addflow is null.
      /// Negative values throw before anything is initialized, and the model's bounds and text
      /// copied by Initialize are then overwritten by the arguments.
      /// </summary>
      public Caption(double left, double top, double width, double height, string text, Item owner, AddFlow addflow)
      {
         if (left < 0 || top < 0 || width < 0 || height < 0)
            throw new AddFlowException(FlowResources.OutOfArea);

         this.Initialize(((addflow != null) ? addflow.CaptionModel : null));
         this.Bounds = new Rect(left, top, width, height);
         this.Text = text;
         this.Owner = owner;
      }

      /// <summary>
      /// Same as the AddFlow overload, except that the model caption is passed directly; a null
      /// caption gives the defaults.
      /// </summary>
      public Caption(double left, double top, double width, double height, string text, Item owner, Caption caption)
      {
         if (left < 0 || top < 0 || width < 0 || height < 0)
            throw new AddFlowException(FlowResources.OutOfArea);

         this.Initialize(caption);
         this.Bounds = new Rect(left, top, width, height);
         this.Text = text;
         this.Owner = owner;
      }

      #endregion Constructor

      #region Public properies

      /// <summary>
      /// Returns/sets the reference of the owner item of this caption
      /// </summary>
      [Browsable(false), Category("Data"),
      Description("Returns/sets the reference of the owner item of this caption"),
      DefaultValue(null)]
      public Item Owner
      {
         get
         {
            return owner;
         }
         set
         {
            // Assigning the current owner again does nothing, so no task is recorded and no list
            // is touched.
            if (value != owner)
            {
               if (value is Caption && (value as Caption) == this)
                  throw new AddFlowException(FlowResources.CaptionOwnership);

               // Without an AddFlow only the field is stored, and no owner's Captions list is
               // changed.
               if (this.AddFlow != null)
               {
                  // The task is built before the field changes, so it receives the previous owner.
                  if (this.AddFlow.TaskManager.IsRecording == true)
                     this.AddFlow.TaskManager.SubmitTask(new CaptionOwnerTask(this, owner));

                  // The caption is removed from the old owner's list before it is added to the new
                  // one, so through this setter it sits in at most one owner's list.
                  if (owner != null)
                  {
                     owner.Captions.Remove(this);
                  }

                  owner = value;
                  if (owner != null)
                  {
                     owner.Captions.Add(this);

                     // A ContentItem owner re-lays out all of its captions, while a Link owner
                     // only fixes this caption's anchor point at AnchorPositionOnLink.
                     if (Owner is ContentItem)
                        (Owner as ContentItem).ArrangeCaptions();
                     else if (Owner is Link)
                        this.anchorPoint = (Owner as Link).GetPointPosition(AnchorPositionOnLink);
                  }
               }
               else
                  owner = value;
            }
         }
      }

      /// <summary>
      /// Returns/sets the geometry of the caption
      /// </summary>
      [Browsable(false), Category("Appearance"),
      Description("Returns/sets the geometry of the caption"),
      DefaultValue(null)]
      public override Geometry Geometry
      {
         get
         {
            return geometry;
         }
         set
         {
            // Refreshes only when a different geometry reference is assigned.
            if (geometry != value)
            {
               geometry = value;
               Refresh();
            }
         }
      }

      [Category("Layout")]
      public override Point Location
      {
         get
         {
            return Bounds.Location;
         }
         set
         {
            // An unchanged location returns early, so no task, refresh or graph change happens.
            if (Bounds.Location != value)
            {
               // The check runs before Bounds is modified, so a rejected location leaves the
               // caption unchanged.
               if (value.X < 0 || value.Y < 0)
                  throw new AddFlowException(FlowResources.OutOfArea);

               Rect bounds = this.Bounds;
               Rect oldBounds = bounds;
               bounds.Location = value;
               this.Bounds = bounds;
               if (this.AddFlow != null)
               {
                  TaskManager taskManager = this.AddFlow.TaskManager;

                  if (taskManager.IsRecording == true)
                  {
                     // An ItemLayout action is opened only when none is already open, so a move
                     // made inside a larger action becomes part of it.
                     if (taskManager.HasOpenAction() == false)
                        taskManager.BeginInternalAction(Action.ItemLayout);
                  }

                  if (taskManager.IsRecording == true)
                     taskManager.SubmitTask(new CaptionLayoutTask(this, oldBounds));

                  Refresh();
                  if (IsSelected && contentAdorner != null)
                     contentAdorner.UpdateHandles(this.AddFlow);

                  // dx and dy are the size of the move. Example: if the graph's right edge is at
                  // 200 and the caption's right edge moves from 200 to 180, then dx is -20 and 180
                  // - -20 = 200 >= 200. The caption touched the edge before the move, so the graph
                  // rectangle is recomputed.
                  double dx = Bounds.Left - oldBounds.Left;
                  double dy = Bounds.Top - oldBounds.Top;

                  // A move right or down that pushes the caption past the graph's right or bottom
                  // edge extends the graph.
                  if (((dx > 0 && Bounds.Right > this.AddFlow.GraphRect.Right) ||
                       (dy > 0 && Bounds.Bottom > this.AddFlow.GraphRect.Bottom)))
                  {
                     // bouge le repere
                     this.AddFlow.ExtendGraphRect(this, true, true);
                  }
                  else if ((dx <= 0 && Bounds.Right - dx >= this.AddFlow.GraphRect.Right) ||
                           (dy <= 0 && Bounds.Bottom - dy >= this.AddFlow.GraphRect.Bottom))
                  {
                     // recentre le graphe
                     this.AddFlow.RecomputeGraphRect();
                  }

                  // Called whenever an AddFlow is present, whether or not this setter opened the
                  // action.
                  this.AddFlow.TaskManager.EndInternalAction();
               }
            }
         }
      }

      [Category("Layout")]
      public override Size Size
      {
         get
         {
            return Bounds.Size;
         }
         set
         {
            // An unchanged size returns early; a negative width or height throws before Bounds
            // changes.
            if (Bounds.Size != value)
            {
               if (value.Width < 0 || value.Height < 0)
                  throw new AddFlowException(FlowResources.OutOfArea);

               Rect bounds = Bounds;
               Rect oldBounds = bounds;
               bounds.Size = value;
               Bounds = bounds;

               if (this.AddFlow != null)
               {
                  // Unlike Location, no internal action is opened here, so the task joins any
                  // action that is already open.
                  if (this.AddFlow.TaskManager.IsRecording == true)
                     this.AddFlow.TaskManager.SubmitTask(new CaptionLayoutTask(this, oldBounds));

                  Refresh();
                  if (IsSelected && contentAdorner != null)
                     contentAdorner.UpdateHandles(this.AddFlow);

                  // Only the size changes, so the location stays the same and dx and dy are both
                  // zero. The extend branch therefore cannot run, and the graph rectangle is
                  // recomputed when the new right or bottom edge reaches or passes the graph's
                  // edge.
                  double dx = Bounds.Left - oldBounds.Left;
                  double dy = Bounds.Top - oldBounds.Top;

                  if (((dx > 0 && Bounds.Right > this.AddFlow.GraphRect.Right) ||
                       (dy > 0 && Bounds.Bottom > this.AddFlow.GraphRect.Bottom)))
                  {
                     // bouge le repere
                     this.AddFlow.ExtendGraphRect(this, true, true);
                  }
                  else if ((dx <= 0 && Bounds.Right - dx >= this.AddFlow.GraphRect.Right) ||
                           (dy <= 0 && Bounds.Bottom - dy >= this.AddFlow.GraphRect.Bottom))
                  {
                     // recentre le graphe
                     this.AddFlow.RecomputeGraphRect();
                  }
               }
            }
         }
      }

      public override double RotationAngle
      {
         get
         {
            return rotationAngle;
         }
         set
         {
            // The new angle is stored even when there is no AddFlow; with an AddFlow the task,
            // refresh and handle update are wrapped in a NodeRotate action.
            if (rotationAngle != value)
            {
               double oldAngle = rotationAngle;
               rotationAngle = value;
               if (this.AddFlow != null)
               {
                  this.AddFlow.TaskManager.BeginInternalAction(Action.NodeRotate);
                  if (this.AddFlow.TaskManager.IsRecording == true)
                     this.AddFlow.TaskManager.SubmitTask(new CaptionRotateTask(this, oldAngle));

                  Refresh();
                  if (IsSelected && contentAdorner != null)
                     contentAdorner.UpdateHandles(this.AddFlow);

                  this.AddFlow.TaskManager.EndInternalAction();
               }
            }
         }
      }

      /// <summary>
      /// Returns/sets the dock style of the caption
      /// </summary>
      [Category("Appearance"),
      Description("Returns/sets the dock style of the caption")]
      public DockStyle Dock
      {
         get
         {
            return dock_style;
         }
         set
         {
            // A Link owner is not affected by Dock; only a ContentItem owner re-arranges its
            // captions.
            if (dock_style != value)
            {
               dock_style = value;
               if (this.AddFlow != null && Owner is ContentItem)
                  (Owner as ContentItem).ArrangeCaptions();
            }
         }
      }

      /// <summary>
      /// Returns/sets a value which defines the position of the caption near the link
      /// </summary>
      [Category("Appearance"),
      Description("Returns/sets a value which defines the position of the caption near the link"),
      DefaultValue(0.5)]
      public double AnchorPositionOnLink
      {
         get
         {
            return anchor_position;
         }
         set
         {
            // The value is not range-checked before it is passed to GetPointPosition.
            if (anchor_position != value)
            {
               anchor_position = value;
               if (this.AddFlow != null)
               {
                  if (Owner is Link)
                     this.anchorPoint = (Owner as Link).GetPointPosition(AnchorPositionOnLink);
               }
            }
         }
      }

      #endregion Public properies

      #region Internal methods

      /// <summary>
      /// Moves the caption by offset, kept in the positive quadrant (Location throws otherwise);
      /// the owner's moves carry its captions this way.
      /// </summary>
      internal void MoveBy(Vector offset)
      {
         // Example: a location of (5, 3) moved by (-10, 2) becomes (-5, 5), which is clamped to
         // (0, 5), so the Location setter never throws here.
         Point location = Location + offset;
         Location = new Point(Math.Max(0, location.X), Math.Max(0, location.Y));
      }

      /// <summary>
      /// Copies the look and behavior flags of the model caption, or sets the defaults when model is
      /// null. The owner is never copied, and every caption starts with an empty list of its own
      /// captions.
      /// </summary>
      private void Initialize(Caption model)
      {
         // Owner is still null while this runs during construction, so the Dock and
         // AnchorPositionOnLink setters only store their values.
         if (model != null)
         {
            // Caption model
            Bounds = model.Bounds;
            // The model's geometry is cloned, so later changes to one caption's geometry do not
            // reach the other.
            Geometry = ((model.Geometry != null) ? model.Geometry.Clone() : null);
            Fill = model.Fill;
            Stroke = model.Stroke;
            StrokeThickness = model.StrokeThickness;
            DashStyle = model.DashStyle;
            Foreground = model.Foreground;
            FontFamily = model.FontFamily;
            FontSize = model.FontSize;
            FontStyle = model.FontStyle;
            FontStretch = model.FontStretch;
            FontWeight = model.FontWeight;
            FontUnderline = model.FontUnderline;
            FontStrikethrough = model.FontStrikethrough;
            TextTrimming = model.TextTrimming;
            TextPosition = model.TextPosition;
            TextMargin = model.TextMargin;
            ImagePosition = model.ImagePosition;
            ImageMargin = model.ImageMargin;
            Text = model.Text;
            Dock = model.Dock;
            AnchorPositionOnLink = model.AnchorPositionOnLink;
            TextPosition = model.TextPosition;
            ImagePosition = model.ImagePosition;
            TextMargin = model.TextMargin;
            ImageMargin = model.ImageMargin;

            IsHitTestVisible = model.IsHitTestVisible;
            IsSelectable = model.IsSelectable;
            IsEditable = model.IsEditable;
            IsXMoveable = model.IsXMoveable;
            IsYMoveable = model.IsYMoveable;
            IsXSizeable = model.IsXSizeable;
            IsYSizeable = model.IsYSizeable;
            IsRotatable = model.IsRotatable;
            IsClipContent = model.IsClipContent;
            IsImageSizeFitContentArea = model.IsImageSizeFitContentArea;
            Text = model.Text;
            Tooltip = model.Tooltip;
            Captions = new List<Caption>();
         }
         else
         {
            // A null model gives zero bounds, a black stroke one unit thick, centred text and
            // image with no margins, and every move, size, rotate, edit and select flag turned on.
            Bounds = new Rect(0, 0, 0, 0);

            TextPosition = TextPosition.CenterMiddle;
            ImagePosition = ImagePosition.CenterMiddle;
            TextMargin = new Thickness(0, 0, 0, 0);
            ImageMargin = new Thickness(0, 0, 0, 0);
            Stroke = Brushes.Black;
            StrokeThickness = 1;

            IsSelectable = true;
            IsXMoveable = true;
            IsYMoveable = true;
            IsXSizeable = true;
            IsYSizeable = true;
            IsRotatable = true;
            IsEditable = true;
            IsClipContent = true;
            IsImageSizeFitContentArea = false;
            Text = null;
            Tooltip = null;
            Image = null;
            Dock = DockStyle.None;
            AnchorPositionOnLink = 0.5;
            TextPosition = TextPosition.CenterMiddle;
            ImagePosition = ImagePosition.CenterMiddle;
            TextMargin = new Thickness(0, 0, 0, 0);
            ImageMargin = new Thickness(0, 0, 0, 0);
            IsHitTestVisible = true;
            Captions = new List<Caption>();
         }
      }

      /// <summary>
      /// Fits a copy of the geometry into newrect by scaling its bounds to newrect's size and then
      /// translating it to newrect's top-left corner. The geometry's own transform is applied last.
      /// Example: the unit square placed into (10, 20, 50, 30) is scaled by 50 and 30 and then
      /// shifted, covering (10, 20) to (60, 50).
      /// </summary>
      internal override Geometry BuildGeometry(Geometry geometry, Rect newrect)
      {
         // A null geometry becomes a unit square, so the scale factors equal newrect's width and
         // height.
         Geometry clone = ((geometry != null) ? geometry.Clone() : new RectangleGeometry(new Rect(0, 0, 1, 1)));

         // apply tranforms
         TransformGroup tgroup = new TransformGroup();
         tgroup.Children.Add(new ScaleTransform(newrect.Width / clone.Bounds.Width, newrect.Height / clone.Bounds.Height));
         tgroup.Children.Add(new TranslateTransform(newrect.Left, newrect.Top));
         tgroup.Children.Add(clone.Transform);
         clone.Transform = tgroup;
         return clone;
      }
      #endregion Internal methods
   }
   #endregion Caption item
}

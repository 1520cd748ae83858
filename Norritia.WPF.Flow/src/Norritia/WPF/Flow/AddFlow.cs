using Adorners;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// The diagram control. It holds the items (nodes, links and captions) in z-order, draws their
    /// visuals in its own visual, and runs the mouse interactions through the adorners. It is meant
    /// to sit in a ScrollViewer: the zoom is a layout transform, so mouse positions taken on the
    /// control and on its adorners are diagram coordinates, and the scroll viewer scrolls the scaled
    /// control.
    /// </summary>
    public partial class AddFlow : Control, IScrollInfo
    {
        /// <summary>Set on each item's visual so a hit visual maps back to its item.</summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.RegisterAttached("Item", typeof(Item), typeof(AddFlow), new FrameworkPropertyMetadata(null));

        private static readonly DependencyPropertyKey IsResizingPropertyKey = DependencyProperty.RegisterReadOnly("IsResizing", typeof(bool), typeof(AddFlow), new FrameworkPropertyMetadata(false));
        /// <summary>IsResizingProperty</summary>
        public static readonly DependencyProperty IsResizingProperty = IsResizingPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsStretchingPropertyKey = DependencyProperty.RegisterReadOnly("IsStretching", typeof(bool), typeof(AddFlow), new FrameworkPropertyMetadata(false));
        /// <summary>IsStretchingProperty</summary>
        public static readonly DependencyProperty IsStretchingProperty = IsStretchingPropertyKey.DependencyProperty;

        /// <summary>Handler of the NodeCreated event.</summary>
        public delegate void NodeCreatedEventHandler(object sender, NodeCreatedEventArgs e);

        private List<Item> items = new List<Item>();
        private List<Item> selectedItems = new List<Item>();
        private ContainerVisual visual = new ContainerVisual();
        private TaskManager taskManager = new TaskManager();
        private AutoScrollManager autoScrollManager = new AutoScrollManager();
        private AutoScrollTimer editTimer;
        private ToolTipController toolTipController = new ToolTipController();
        private Node nodeModel;
        private Link linkModel;
        private Caption captionModel;
        private Rect graphRect = Rect.Empty;
        private double zoom = 1.0;
        private bool isVirtualizing;
        private bool isChanged;
        private int updateCount;
        private int interactionCount;
        private MouseSelection mouseSelection = MouseSelection.Node;
        private Size gridSize = new Size(16.0, 16.0);
        private bool gridSnap;
        private double pinSize = 8.0;
        private Brush pinFill = Brushes.White;
        private Brush pinStroke = Brushes.Black;
        private PinShape pinShape = PinShape.Circle;
        private ScrollViewer scrollOwner;
        private PinAdorner pinAdorner;
        private InPlaceTextboxAdorner editAdorner;
        private ContentItem editItem;

        // Move and pan state of the mouse
        private Point moveStart;
        private bool isMoveCandidate;
        private Dictionary<ContentItem, Point> moveStartLocations;
        private Dictionary<ContentItem, Point> otherStartLocations;
        // Links already carried in the current pass of a drag, null outside a drag.
        private HashSet<Link> movedLinks;
        private bool savedSkipUndo;
        private bool isPanning;
        private Point panStart;
        private Point panStartOffset;

        static AddFlow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AddFlow), new FrameworkPropertyMetadata(typeof(AddFlow)));
            // The control draws its background itself (OnRender), so a new background redraws it.
            BackgroundProperty.OverrideMetadata(typeof(AddFlow), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public AddFlow()
        {
            this.CanDrawNode = true;
            this.CanEditContentItem = true;
            this.CanShowJumps = true;
            this.CanFireError = true;
            this.CanReflexLink = true;
            this.CanMultiLink = true;
            this.CanSizeItems = true;
            this.CanRotateNode = true;
            this.CanSendSelectionChangedEvent = true;
            this.AllowDrop = true;
            this.Focusable = true;
            this.nodeModel = new Node();
            this.linkModel = new Link(null, null, null, null);
            this.captionModel = new Caption();
            this.editTimer = new AutoScrollTimer(this);
            this.AddVisualChild(this.visual);
            this.Loaded += new RoutedEventHandler(this.AddFlow_Loaded);
        }

        #region Events
        /// <summary>Raised when an item is selected or unselected.</summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        /// <summary>Raised at each step of an interactive move or resize, the items being already at their new place.</summary>
        public event EventHandler<SelectedItemsLayoutingEventArgs> SelectedItemsLayouting;
        /// <summary>Raised at each step of an interactive rotation.</summary>
        public event EventHandler<SelectedItemsRotatingEventArgs> SelectedItemsRotating;
        /// <summary>Raised when the user starts stretching a link.</summary>
        public event EventHandler<SelectedLinkStretchingEventArgs> SelectedLinkStretching;
        /// <summary>Raised before a node drawn with the mouse is added.</summary>
        public event EventHandler<NodeCreatingEventArgs> NodeCreating;
        /// <summary>Raised after a node drawn with the mouse is added.</summary>
        public event NodeCreatedEventHandler NodeCreated;
        /// <summary>Raised before a link drawn with the mouse is checked.</summary>
        public event EventHandler<BeforeAddLinkEventArgs> BeforeAddLink;
        /// <summary>Raised before a link drawn with the mouse is added.</summary>
        public event EventHandler<LinkCreatingEventArgs> LinkCreating;
        /// <summary>Raised after a link drawn with the mouse is added.</summary>
        public event EventHandler<LinkCreatedEventArgs> LinkCreated;
        /// <summary>Raised before a caption drawn with the mouse is added.</summary>
        public event EventHandler<CaptionCreatingEventArgs> CaptionCreating;
        /// <summary>Raised after a caption drawn with the mouse is added.</summary>
        public event EventHandler<CaptionCreatedEventArgs> CaptionCreated;
        /// <summary>Raised when a user action breaks a link rule.</summary>
        public event EventHandler<ErrorEventArgs> Error;
        /// <summary>Raised before an in-place edit starts.</summary>
        public event EventHandler<BeforeEditEventArgs> BeforeEdit;
        /// <summary>Raised when an in-place edit is validated.</summary>
        public event EventHandler<AfterEditEventArgs> AfterEdit;
        /// <summary>Raised when an in-place edit is cancelled.</summary>
        public event EventHandler<CancelEditEventArgs> CancelEdit;
        /// <summary>Raised before a node is deleted.</summary>
        public event EventHandler<NodeDeletingEventArgs> NodeDeleting;
        /// <summary>Raised after a node is deleted.</summary>
        public event EventHandler<NodeDeletedEventArgs> NodeDeleted;
        /// <summary>Raised before a link is deleted.</summary>
        public event EventHandler<LinkDeletingEventArgs> LinkDeleting;
        /// <summary>Raised after a link is deleted.</summary>
        public event EventHandler<LinkDeletedEventArgs> LinkDeleted;
        /// <summary>Raised before a caption is deleted.</summary>
        public event EventHandler<CaptionDeletingEventArgs> CaptionDeleting;
        /// <summary>Raised after a caption is deleted.</summary>
        public event EventHandler<CaptionDeletedEventArgs> CaptionDeleted;
        /// <summary>Raised before the user connects a link to another origin.</summary>
        public event EventHandler<OrgChangingEventArgs> OrgChanging;
        /// <summary>Raised after the user connected a link to another origin.</summary>
        public event EventHandler<OrgChangedEventArgs> OrgChanged;
        /// <summary>Raised before the user connects a link to another destination.</summary>
        public event EventHandler<DstChangingEventArgs> DstChanging;
        /// <summary>Raised after the user connected a link to another destination.</summary>
        public event EventHandler<DstChangedEventArgs> DstChanged;

        internal void RaiseSelectionChanged(Item item)
        {
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, new SelectionChangedEventArgs(item));
        }

        internal void RaiseSelectedItemsLayouting(SelectedItemsLayoutingEventArgs args)
        {
            if (this.SelectedItemsLayouting != null)
                this.SelectedItemsLayouting(this, args);
        }

        internal void RaiseSelectedItemsRotating(SelectedItemsRotatingEventArgs args)
        {
            if (this.SelectedItemsRotating != null)
                this.SelectedItemsRotating(this, args);
        }

        internal void RaiseSelectedLinkStretching(SelectedLinkStretchingEventArgs args)
        {
            if (this.SelectedLinkStretching != null)
                this.SelectedLinkStretching(this, args);
        }

        internal void RaiseAfterEdit(AfterEditEventArgs args)
        {
            if (this.AfterEdit != null)
                this.AfterEdit(this, args);
        }

        internal void RaiseCancelEdit(CancelEditEventArgs args)
        {
            if (this.CancelEdit != null)
                this.CancelEdit(this, args);
        }

        internal void RaiseOrgChanging(OrgChangingEventArgs args)
        {
            if (this.OrgChanging != null)
                this.OrgChanging(this, args);
        }

        internal void RaiseOrgChanged(OrgChangedEventArgs args)
        {
            if (this.OrgChanged != null)
                this.OrgChanged(this, args);
        }

        internal void RaiseDstChanging(DstChangingEventArgs args)
        {
            if (this.DstChanging != null)
                this.DstChanging(this, args);
        }

        internal void RaiseDstChanged(DstChangedEventArgs args)
        {
            if (this.DstChanged != null)
                this.DstChanged(this, args);
        }

        /// <summary>Raises the Error event.</summary>
        internal void RaiseError(ErrorEventType errorEventType)
        {
            if (this.Error != null)
                this.Error(this, new ErrorEventArgs(errorEventType));
        }

        /// <summary>
        /// Raises BeforeEdit and returns true when the edit is vetoed, by a handler or because the
        /// control does not allow in-place editing.
        /// </summary>
        internal bool NotifyCurrentItemValidateEditing(ContentItem contentItem)
        {
            if (!this.CanEditContentItem)
                return true;
            BeforeEditEventArgs args = new BeforeEditEventArgs(contentItem);
            if (this.BeforeEdit != null)
                this.BeforeEdit(this, args);
            return args.Cancel.Cancel;
        }
        #endregion

        #region Items and models
        /// <summary>Returns the items of the diagram in z-order (the first one is at the bottom).</summary>
        [Browsable(false)]
        public List<Item> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>Returns the selected items, in the order they were selected.</summary>
        [Browsable(false)]
        public List<Item> SelectedItems
        {
            get
            {
                return this.selectedItems;
            }
        }

        /// <summary>Returns the node whose properties new nodes copy.</summary>
        [Category("Models"), Description("Returns the node whose properties new nodes copy")]
        public Node NodeModel
        {
            get
            {
                return this.nodeModel;
            }
        }

        /// <summary>Returns the link whose properties new links copy.</summary>
        [Category("Models"), Description("Returns the link whose properties new links copy")]
        public Link LinkModel
        {
            get
            {
                return this.linkModel;
            }
        }

        /// <summary>Returns the caption whose properties new captions copy.</summary>
        [Category("Models"), Description("Returns the caption whose properties new captions copy")]
        public Caption CaptionModel
        {
            get
            {
                return this.captionModel;
            }
        }

        /// <summary>Returns the visual that holds the visuals of the items.</summary>
        [Browsable(false)]
        public ContainerVisual Visual
        {
            get
            {
                return this.visual;
            }
        }

        /// <summary>Returns the undo/redo manager of the control.</summary>
        [Browsable(false)]
        public TaskManager TaskManager
        {
            get
            {
                return this.taskManager;
            }
        }

        /// <summary>Returns true when the diagram changed since the last ResetChangedFlag.</summary>
        [Browsable(false)]
        public bool IsChanged
        {
            get
            {
                return this.isChanged;
            }
            internal set
            {
                this.isChanged = value;
            }
        }

        /// <summary>Marks the diagram as not changed.</summary>
        public void ResetChangedFlag()
        {
            this.isChanged = false;
        }

        /// <summary>Adds a node and records it for undo.</summary>
        public void AddNode(Node node)
        {
            this.AttachNode(node);
            if (this.TaskManager.IsRecording)
                this.TaskManager.SubmitTask(new NodeAddTask(node));
        }

        /// <summary>Creates a node from the node model, adds it and returns it.</summary>
        public Node AddNode(double left, double top, double width, double height, string text = null)
        {
            Node node = new Node(left, top, width, height, text, this);
            this.AddNode(node);
            return node;
        }

        /// <summary>Adds a link, computes its route and records it for undo.</summary>
        public void AddLink(Link link)
        {
            this.AttachLink(link);
            link.UpdateEnds();
            link.Reroute();
            link.Refresh();
            this.ExtendGraphRect(link, true, true);
            if (this.TaskManager.IsRecording)
                this.TaskManager.SubmitTask(new AddLinkTask(link));
        }

        /// <summary>Creates a link from the link model between two nodes, adds it and returns it.</summary>
        public Link AddLink(Node org, Node dst)
        {
            Link link = new Link(org, dst, null, this);
            this.AddLink(link);
            return link;
        }

        /// <summary>Adds a caption and records it for undo.</summary>
        public void AddCaption(Caption caption)
        {
            this.AttachCaption(caption);
            if (this.TaskManager.IsRecording)
                this.TaskManager.SubmitTask(new CaptionAddTask(caption));
        }

        /// <summary>Removes a caption, undoably.</summary>
        public void RemoveCaption(Caption caption)
        {
            if (caption.AddFlow != this)
                return;
            CaptionDeletingEventArgs args = new CaptionDeletingEventArgs(caption);
            if (this.CaptionDeleting != null)
                this.CaptionDeleting(this, args);
            if (args.Cancel.Cancel)
                return;
            caption.IsSelected = false;
            if (this.TaskManager.IsRecording)
                this.TaskManager.SubmitTask(new CaptionRemoveTask(caption));
            this.DetachCaption(caption);
            if (this.CaptionDeleted != null)
                this.CaptionDeleted(this, new CaptionDeletedEventArgs(caption));
        }

        /// <summary>
        /// Removes a node with its links and captions, undoably. The links are removed first, so
        /// an undo puts the node back before its links.
        /// </summary>
        internal void RemoveNode(Node node)
        {
            if (node.AddFlow != this)
                return;
            NodeDeletingEventArgs args = new NodeDeletingEventArgs(node);
            if (this.NodeDeleting != null)
                this.NodeDeleting(this, args);
            if (args.Cancel.Cancel)
                return;
            node.IsSelected = false;
            foreach (Link link in node.Links.ToArray())
                this.RemoveLink(link);
            node.RemoveCaptions();
            if (this.TaskManager.IsRecording)
                this.TaskManager.SubmitTask(new NodeRemoveTask(node));
            this.DetachNode(node);
            if (this.NodeDeleted != null)
                this.NodeDeleted(this, new NodeDeletedEventArgs(node));
        }

        /// <summary>Removes a link with its captions, undoably.</summary>
        internal void RemoveLink(Link link)
        {
            if (link.AddFlow != this)
                return;
            LinkDeletingEventArgs args = new LinkDeletingEventArgs(link);
            if (this.LinkDeleting != null)
                this.LinkDeleting(this, args);
            if (args.Cancel.Cancel)
                return;
            link.IsSelected = false;
            link.RemoveCaptions();
            if (this.TaskManager.IsRecording)
                this.TaskManager.SubmitTask(new RemoveLinkTask(link));
            this.DetachLink(link);
            if (this.LinkDeleted != null)
                this.LinkDeleted(this, new LinkDeletedEventArgs(link));
        }

        /// <summary>Deletes the selected items as one undoable action.</summary>
        public void Delete()
        {
            this.TaskManager.BeginInternalAction(Action.DeleteSel);
            foreach (Item item in this.SelectedItems.ToArray())
            {
                if (item is Node)
                    this.RemoveNode((Node)item);
                else if (item is Link)
                    this.RemoveLink((Link)item);
                else if (item is Caption)
                    this.RemoveCaption((Caption)item);
            }
            this.TaskManager.EndInternalAction();
        }

        /// <summary>Removes every item and empties the undo stack.</summary>
        public void Clear()
        {
            this.UnselectAll();
            foreach (Item item in this.Items.ToArray())
            {
                if (item is Link)
                    this.DetachLink((Link)item);
                else if (item is Node)
                    this.DetachNode((Node)item);
                else if (item is Caption)
                    this.DetachCaption((Caption)item);
            }
            this.TaskManager.Clear();
            this.RecomputeGraphRect();
        }

        /// <summary>Inserts a node on top without recording.</summary>
        internal void AttachNode(Node node)
        {
            this.InsertItem(node);
        }

        /// <summary>Takes a node out without recording.</summary>
        internal void DetachNode(Node node)
        {
            if (this.pinAdorner != null && this.pinAdorner.Node == node)
                this.RemovePinAdorner();
            this.RemoveItem(node);
        }

        /// <summary>Inserts a caption on top without recording; a node owner places it by its dock style.</summary>
        internal void AttachCaption(Caption caption)
        {
            this.InsertItem(caption);
            // A caption given its owner before it had a control is not yet in the owner's list: the
            // owner is set again, undo-free, so that it joins the list and gets its place.
            Item owner = caption.Owner;
            if (owner != null && !owner.Captions.Contains(caption))
            {
                bool skipUndo = this.TaskManager.SkipUndo;
                this.TaskManager.SkipUndo = true;
                caption.Owner = null;
                caption.Owner = owner;
                this.TaskManager.SkipUndo = skipUndo;
            }
        }

        /// <summary>Takes a caption out without recording.</summary>
        internal void DetachCaption(Caption caption)
        {
            if (caption.Owner != null)
                caption.Owner.Captions.Remove(caption);
            this.RemoveItem(caption);
        }

        /// <summary>Inserts a link on top without recording and registers it on its nodes.</summary>
        internal void AttachLink(Link link)
        {
            this.InsertItem(link);
            if (link.Org != null && !link.Org.Links.Contains(link))
                link.Org.Links.Add(link);
            if (link.Dst != null && !link.Dst.Links.Contains(link))
                link.Dst.Links.Add(link);
        }

        /// <summary>Takes a link out without recording and unregisters it from its nodes.</summary>
        internal void DetachLink(Link link)
        {
            if (link.Org != null)
                link.Org.Links.Remove(link);
            if (link.Dst != null)
                link.Dst.Links.Remove(link);
            this.RemoveItem(link);
        }

        private void InsertItem(Item item)
        {
            item.AddFlow = this;
            this.items.Add(item);
            if (!this.IsVirtualizing)
                this.visual.Children.Add(item.Visual);
            this.ExtendGraphRect(item, true, true);
            item.Refresh();
            this.isChanged = true;
        }

        private void RemoveItem(Item item)
        {
            if (item.IsSelected)
                item.IsSelected = false;
            this.items.Remove(item);
            this.visual.Children.Remove(item.Visual);
            item.AddFlow = null;
            this.isChanged = true;
            this.RecomputeGraphRect();
            this.InvalidateMeasure();
        }

        /// <summary>Suspends the drawing of the items until EndUpdate.</summary>
        public void BeginUpdate()
        {
            this.updateCount++;
        }

        /// <summary>Resumes the drawing of the items.</summary>
        public void EndUpdate()
        {
            if (this.updateCount > 0)
                this.updateCount--;
            if (this.updateCount == 0)
                this.InvalidateMeasure();
        }
        #endregion

        #region Selection and z-order
        /// <summary>Selects every selectable item.</summary>
        public void SelectAll()
        {
            foreach (Item item in this.Items.ToArray())
            {
                if (item.IsSelectable)
                    item.IsSelected = true;
            }
        }

        /// <summary>Unselects every item, the last selected first.</summary>
        public void UnselectAll()
        {
            for (int i = this.SelectedItems.Count - 1; i >= 0; i--)
            {
                if (i < this.SelectedItems.Count)
                    this.SelectedItems[i].IsSelected = false;
            }
        }

        /// <summary>
        /// False while events are restricted to user actions and no user action runs (a mouse
        /// press or move on the control, or a node drawn with the mouse), or while a selection
        /// change is masked.
        /// </summary>
        internal bool CanSendSelectionChangedEvent
        {
            get
            {
                if (this.IgnoreNextSelectionChange)
                    return false;
                if (this.IsInteractiveEventsOnly && this.interactionCount == 0 && !this.IsAddingInteractively)
                    return false;
                return this.canSendSelectionChangedEvent;
            }
            set
            {
                this.canSendSelectionChangedEvent = value;
            }
        }
        private bool canSendSelectionChangedEvent;

        internal bool IgnoreNextSelectionChange { get; set; }

        /// <summary>Puts the selected items on top, keeping their order.</summary>
        public void BringToFront()
        {
            this.ChangeZOrder(this.SelectedItemsByZOrder(), item => this.Items.Count - 1);
        }

        /// <summary>Puts the selected items at the bottom, keeping their order.</summary>
        public void SendToBack()
        {
            this.ChangeZOrder(this.SelectedItemsByZOrder().Reverse(), item => 0);
        }

        /// <summary>Moves each selected item one step up.</summary>
        public void BringForward()
        {
            this.ChangeZOrder(this.SelectedItemsByZOrder().Reverse(), item => Math.Min(item.ZOrder + 1, this.Items.Count - 1));
        }

        /// <summary>Moves each selected item one step down.</summary>
        public void SendBackward()
        {
            this.ChangeZOrder(this.SelectedItemsByZOrder(), item => Math.Max(item.ZOrder - 1, 0));
        }

        private IEnumerable<Item> SelectedItemsByZOrder()
        {
            return this.SelectedItems.OrderBy(item => item.ZOrder).ToArray();
        }

        private void ChangeZOrder(IEnumerable<Item> selection, Func<Item, int> newIndex)
        {
            this.TaskManager.BeginInternalAction(Action.ZOrder);
            foreach (Item item in selection)
                item.ZOrder = newIndex(item);
            this.TaskManager.EndInternalAction();
        }
        #endregion

        #region Interactive creation
        internal bool IsAddingInteractively { get; set; }

        /// <summary>Adds a node drawn with the mouse, unless a NodeCreating handler cancels it.</summary>
        internal void AddCreatedNode(Node node)
        {
            NodeCreatingEventArgs creating = new NodeCreatingEventArgs(node.Bounds);
            if (this.NodeCreating != null)
                this.NodeCreating(this, creating);
            if (creating.Cancel.Cancel)
                return;
            node.Location = creating.Rect.Location;
            node.Size = creating.Rect.Size;
            this.TaskManager.BeginInternalAction(Action.NodeAdd);
            this.AddNode(node);
            if (this.NodeCreated != null)
                this.NodeCreated(this, new NodeCreatedEventArgs(node));
            this.TaskManager.EndInternalAction();
        }

        /// <summary>Adds a caption drawn with the mouse, unless a CaptionCreating handler cancels it.</summary>
        internal void InvokeAddCaption(Caption caption)
        {
            CaptionCreatingEventArgs creating = new CaptionCreatingEventArgs(caption.Bounds);
            if (this.CaptionCreating != null)
                this.CaptionCreating(this, creating);
            if (creating.Cancel.Cancel)
                return;
            this.TaskManager.BeginInternalAction(Action.CaptionAdd);
            this.AddCaption(caption);
            this.TaskManager.EndInternalAction();
            if (this.CaptionCreated != null)
                this.CaptionCreated(this, new CaptionCreatedEventArgs(caption));
        }

        /// <summary>
        /// Adds a link drawn with the mouse with its computed route, unless a BeforeAddLink or
        /// LinkCreating handler cancels it. LinkCreated is raised once the add is recorded, so a
        /// handler can take it back with TaskManager.RemoveLastTask.
        /// </summary>
        internal void InvokeAddLink(Link link)
        {
            BeforeAddLinkEventArgs before = new BeforeAddLinkEventArgs(link.Org, link.Dst);
            if (this.BeforeAddLink != null)
                this.BeforeAddLink(this, before);
            if (before.Cancel.Cancel)
                return;
            LinkCreatingEventArgs creating = new LinkCreatingEventArgs(link.Org, link.Dst);
            if (this.LinkCreating != null)
                this.LinkCreating(this, creating);
            if (creating.Cancel.Cancel)
                return;
            this.TaskManager.BeginInternalAction(Action.LinkAdd);
            this.AddLink(link);
            this.TaskManager.EndInternalAction();
            if (this.LinkCreated != null)
                this.LinkCreated(this, new LinkCreatedEventArgs(link));
        }
        #endregion

        #region Options
        /// <summary>Determines whether a drag on empty space draws a node.</summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether a drag on empty space draws a node")]
        public bool CanDrawNode { get; set; }

        /// <summary>Determines whether a double click starts the in-place edit of a node or caption.</summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether a double click starts the in-place edit of a node or caption")]
        public bool CanEditContentItem { get; set; }

        /// <summary>Determines whether links draw a jump where they cross a link drawn below them.</summary>
        [Category("Appearance"), DefaultValue(true), Description("Determines whether links draw a jump where they cross a link drawn below them")]
        public bool CanShowJumps
        {
            get
            {
                return this.canShowJumps;
            }
            set
            {
                if (this.canShowJumps != value)
                {
                    this.canShowJumps = value;
                    this.NeedLayoutUpdate = true;
                    foreach (Link link in this.Items.OfType<Link>())
                        link.Refresh();
                }
            }
        }
        private bool canShowJumps;

        /// <summary>Determines whether SelectionChanged is raised only for user actions; the other events are raised for every change.</summary>
        [Category("Behavior"), DefaultValue(false), Description("Determines whether SelectionChanged is raised only for user actions; the other events are raised for every change")]
        public bool IsInteractiveEventsOnly { get; set; }

        /// <summary>Determines whether the Error event is raised.</summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether the Error event is raised")]
        public bool CanFireError { get; set; }

        /// <summary>Determines whether the user can draw a link from a node to itself.</summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether the user can draw a link from a node to itself")]
        public bool CanReflexLink { get; set; }

        /// <summary>Determines whether the user can draw several links between the same nodes.</summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether the user can draw several links between the same nodes")]
        public bool CanMultiLink { get; set; }

        /// <summary>Determines whether the user can resize the items.</summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether the user can resize the items")]
        public bool CanSizeItems { get; set; }

        /// <summary>Determines whether the user can rotate the nodes.</summary>
        [Category("Behavior"), DefaultValue(true), Description("Determines whether the user can rotate the nodes")]
        public bool CanRotateNode { get; set; }

        /// <summary>Determines whether the rubber band selects while it is drawn.</summary>
        [Category("Behavior"), DefaultValue(false), Description("Determines whether the rubber band selects while it is drawn")]
        public bool CanSelectOnMouseMove { get; set; }

        /// <summary>Style of the rubber band rectangle.</summary>
        [Category("Appearance"), Description("Returns/sets the style of the rubber band rectangle")]
        public Style SelectionBoxStyle { get; set; }

        /// <summary>Style of the zoom rectangle.</summary>
        [Category("Appearance"), Description("Returns/sets the style of the zoom rectangle")]
        public Style ZoomingBoxStyle { get; set; }

        /// <summary>What a mouse press on the diagram does.</summary>
        [Category("Behavior"), DefaultValue(MouseSelection.Node), Description("Returns/sets what a mouse press on the diagram does")]
        public MouseSelection MouseSelection
        {
            get
            {
                return this.mouseSelection;
            }
            set
            {
                this.mouseSelection = value;
                this.RemovePinAdorner();
            }
        }

        /// <summary>Size of the pins; set it before the pins are shown.</summary>
        [Category("Pins"), DefaultValue(8.0), Description("Returns/sets the size of the pins; set it before the pins are shown")]
        public double PinSize
        {
            get
            {
                return this.pinSize;
            }
            set
            {
                this.pinSize = value;
            }
        }

        /// <summary>Brush that fills the pins.</summary>
        [Category("Pins"), Description("Returns/sets the brush that fills the pins")]
        public Brush PinFill
        {
            get
            {
                return this.pinFill;
            }
            set
            {
                this.pinFill = value;
            }
        }

        /// <summary>Brush that draws the outline of the pins.</summary>
        [Category("Pins"), Description("Returns/sets the brush that draws the outline of the pins")]
        public Brush PinStroke
        {
            get
            {
                return this.pinStroke;
            }
            set
            {
                this.pinStroke = value;
            }
        }

        /// <summary>Shape of the pins.</summary>
        [Category("Pins"), DefaultValue(PinShape.Circle), Description("Returns/sets the shape of the pins")]
        public PinShape PinShape
        {
            get
            {
                return this.pinShape;
            }
            set
            {
                this.pinShape = value;
            }
        }
        #endregion

        #region Interaction state
        internal bool IsCreatingNode { get; set; }
        internal bool IsCreatingCaption { get; set; }
        internal bool IsCreatingLink { get; set; }
        internal bool IsSelecting { get; set; }
        internal bool IsZooming { get; set; }
        internal bool IsRotating { get; set; }
        internal bool IsMouseOverPin { get; set; }
        internal Pin HitPin { get; set; }

        /// <summary>Returns true while the selected items are moved with the mouse.</summary>
        [Browsable(false)]
        public bool IsMoving { get; internal set; }

        /// <summary>Returns true while an item is resized with the mouse.</summary>
        [Browsable(false)]
        public bool IsResizing
        {
            get
            {
                return (bool)this.GetValue(IsResizingProperty);
            }
            internal set
            {
                this.SetValue(IsResizingPropertyKey, value);
            }
        }

        /// <summary>Returns true while a link point is dragged with the mouse.</summary>
        [Browsable(false)]
        public bool IsStretching
        {
            get
            {
                return (bool)this.GetValue(IsStretchingProperty);
            }
            internal set
            {
                this.SetValue(IsStretchingPropertyKey, value);
            }
        }

        /// <summary>Returns true while an item is edited in place.</summary>
        [Browsable(false)]
        public bool IsInPlaceEditing { get; internal set; }

        /// <summary>The in-place editor that must be closed before a resize or a rotation, or null.</summary>
        internal InPlaceTextboxAdorner InPlaceEditor
        {
            get
            {
                return this.editAdorner;
            }
        }

        /// <summary>Validates and closes the in-place edit held by InPlaceEditor.</summary>
        internal void EndInPlaceEdit()
        {
            if (this.editAdorner != null)
                this.editAdorner.EndEdit(this.editItem, true);
        }

        /// <summary>Opens the in-place editor over the item; the editor starts on its Loaded event.</summary>
        internal void InvokeEdit(ContentItem contentItem)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                contentItem.CancelEdit();
                return;
            }
            this.editItem = contentItem;
            this.editAdorner = new InPlaceTextboxAdorner(this, contentItem);
            layer.Add(this.editAdorner);
        }

        /// <summary>Closes the in-place editor.</summary>
        internal void InvokeEndEdit()
        {
            if (this.editAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                    layer.Remove(this.editAdorner);
            }
            this.editAdorner = null;
            this.editItem = null;
            this.Focus();
        }

        internal AutoScrollManager AutoScrollManager
        {
            get
            {
                return this.autoScrollManager;
            }
        }
        #endregion

        #region Extent
        /// <summary>Returns the rectangle that holds every item.</summary>
        [Browsable(false)]
        public Rect GraphRect
        {
            get
            {
                return this.graphRect.IsEmpty ? new Rect(0.0, 0.0, 0.0, 0.0) : this.graphRect;
            }
        }

        /// <summary>Returns the top-left corner of the items extent.</summary>
        [Browsable(false)]
        public Point Origin
        {
            get
            {
                return this.GraphRect.Location;
            }
        }

        /// <summary>Returns the size of the items extent.</summary>
        [Browsable(false)]
        public Size Extent
        {
            get
            {
                return this.GraphRect.Size;
            }
        }

        /// <summary>Grows the extent so that it holds the item.</summary>
        internal void ExtendGraphRect(Item item, bool horizontal, bool vertical)
        {
            Rect bounds = GetItemExtent(item);
            if (bounds.IsEmpty)
                return;
            if (this.graphRect.IsEmpty)
                this.graphRect = bounds;
            else
                this.graphRect.Union(bounds);
            this.InvalidateMeasure();
        }

        /// <summary>Recomputes the extent from all the items.</summary>
        internal void RecomputeGraphRect()
        {
            this.graphRect = Rect.Empty;
            foreach (Item item in this.Items)
                this.ExtendGraphRect(item, true, true);
            this.InvalidateMeasure();
        }

        /// <summary>Set when links changed: the extent is recomputed on the next measure.</summary>
        internal bool NeedLayoutUpdate
        {
            set
            {
                if (value)
                {
                    this.linksChanged = true;
                    this.InvalidateMeasure();
                }
            }
        }
        private bool linksChanged;

        internal static Rect GetItemExtent(Item item)
        {
            Link link = item as Link;
            if (link == null)
                return item.Bounds;
            Rect rect = Rect.Empty;
            foreach (Point point in link.Points)
                rect.Union(point);
            return rect;
        }
        #endregion

        #region Grid
        /// <summary>Determines whether interactive points snap to the grid; the grid is drawn then.</summary>
        [Category("Grid"), DefaultValue(false), Description("Determines whether interactive points snap to the grid; the grid is drawn then")]
        public bool GridSnap
        {
            get
            {
                return this.gridSnap;
            }
            set
            {
                this.gridSnap = value;
                this.InvalidateVisual();
            }
        }

        /// <summary>Size of a grid cell.</summary>
        [Category("Grid"), Description("Returns/sets the size of a grid cell")]
        public Size GridSize
        {
            get
            {
                return this.gridSize;
            }
            set
            {
                this.gridSize = value;
                this.InvalidateVisual();
            }
        }

        /// <summary>Returns the grid node nearest to the point.</summary>
        internal Point SnapToGrid(Point point)
        {
            if (this.gridSize.Width <= 0.0 || this.gridSize.Height <= 0.0)
                return point;
            return new Point(Math.Round(point.X / this.gridSize.Width) * this.gridSize.Width, Math.Round(point.Y / this.gridSize.Height) * this.gridSize.Height);
        }
        #endregion
    }
}

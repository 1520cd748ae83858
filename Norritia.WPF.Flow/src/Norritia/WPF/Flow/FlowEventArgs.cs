/*
 * Argument classes for the flow control's events, plus the component's exception type. Sixteen of
 * the classes carry a Cancel property holding a CancelEventArgs that the constructor creates with
 * Cancel false, and that a handler can set or replace. Item references such as ContentItem, Node,
 * Caption, Link, Org, Dst, OldDst and OldOrg have internal setters, so code outside the assembly
 * can read them but not repoint them. Text and the Rect of the creating arguments have public
 * setters, so handlers can change them. Each constructor only stores its arguments through the
 * property setters and checks none of them for null.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Norritia.WPF.Flow
{
  /// <summary>
  /// Contains arguments for BeforeEdit event.
  /// </summary>
  public class BeforeEditEventArgs : EventArgs
  {
    #region [Private Fields]
    /// <summary>
    /// Non-null after construction, but the public Cancel setter lets a handler assign another
    /// CancelEventArgs or null.
    /// </summary>
    private CancelEventArgs cancel;
    private ContentItem contentItem;
    #endregion

    #region [Contructors]
    /// <summary>
    /// contentItem is stored as given, null included; nothing here checks it.
    /// </summary>
    public BeforeEditEventArgs(ContentItem contentItem)
    {
      Cancel = new CancelEventArgs(false);
      ContentItem = contentItem;
    }
    #endregion

    #region [Properties]
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    /// <summary>
    /// The internal setter lets code outside this assembly read the item about to be edited, but
    /// not replace it.
    /// </summary>
    public ContentItem ContentItem { get { return contentItem; } internal set { contentItem = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for AfterEdit event.
  /// </summary>
  public class AfterEditEventArgs : EventArgs
  {
    #region [Private Fields]
    private CancelEventArgs cancel;
    private string text;
    private ContentItem contentItem;
    #endregion

    #region [Contructors]
    /// <summary>
    /// text is stored as passed; unlike ContentItem, it can be rewritten later through the public
    /// Text setter.
    /// </summary>
    public AfterEditEventArgs(string text, ContentItem contentItem)
    {
      Cancel = new CancelEventArgs(false);
      Text = text;
      ContentItem = contentItem;
    }
    #endregion

    #region [Properties]
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    /// <summary>
    /// Read-write, so a handler can change the text these arguments carry back to whoever raised
    /// the event.
    /// </summary>
    public string Text { get { return text; } set { text = value; } }
    public ContentItem ContentItem { get { return contentItem; } internal set { contentItem = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for CancelEdit event.
  /// </summary>
  public class CancelEditEventArgs : EventArgs
  {
    #region [Private Fields]
    private string text;
    private ContentItem contentItem;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Unlike the before-edit and after-edit arguments, this class has no Cancel; it only carries
    /// the text and the item.
    /// </summary>
    public CancelEditEventArgs(string text, ContentItem contentItem)
    {
      Text = text;
      ContentItem = contentItem;
    }
    #endregion

    #region [Properties]
    public string Text { get { return text; } set { text = value; } }
    public ContentItem ContentItem { get { return contentItem; } internal set { contentItem = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for Error event.
  /// </summary>
  public class ErrorEventArgs : EventArgs
  {
    #region [Private Fields]
    /// <summary>
    /// Set once in the constructor; ErrorEventType has only a getter, so it cannot change
    /// afterwards.
    /// </summary>
    private ErrorEventType errorEventType;
    #endregion

    #region [Contructors]
    public ErrorEventArgs(ErrorEventType errorEventType)
    {
      this.errorEventType = errorEventType;
    }
    #endregion

    #region [Properties]
    public ErrorEventType ErrorEventType { get { return errorEventType; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for BeforeAddLink event.
  /// </summary>
  public class BeforeAddLinkEventArgs : EventArgs
  {
    #region [Private Fields]
    private Node org;
    private Node dst;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Both nodes are stored as given, in this order, and Cancel is created last, not cancelled.
    /// </summary>
    public BeforeAddLinkEventArgs(Node org, Node dst)
    {
      Org = org;
      Dst = dst;
      Cancel = new CancelEventArgs(false);
    }
    #endregion

    #region [Properties]
    /// <summary>
    /// Org and Dst are read-only outside the assembly, so a handler can answer through Cancel but
    /// cannot change either end.
    /// </summary>
    public Node Org { get { return org; } internal set { org = value; } }
    public Node Dst { get { return dst; } internal set { dst = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for NodeCreating event.
  /// </summary>
  public class NodeCreatingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Rect rect;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    public NodeCreatingEventArgs(Rect rect)
    {
      // Rebuilds the rect from its location and size; for an ordinary rect such as (10, 20, 80,
      // 40), Rect ends up equal to the argument.
      Rect = new Rect(rect.Location, rect.Size);
      Cancel = new CancelEventArgs(false);
    }
    #endregion

    #region [Properties]
    /// <summary>
    /// Rect is a struct, so a handler changes it only by assigning a whole new Rect; writing
    /// e.Rect.Width = 50 does not compile.
    /// </summary>
    public Rect Rect { get { return rect; } set { rect = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for NodeCreated event.
  /// </summary>
  public class NodeCreatedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Node node;
    #endregion

    #region [Contructors]
    /// <summary>
    /// The created node is only reported; there is no Cancel here.
    /// </summary>
    public NodeCreatedEventArgs(Node node)
    {
      Node = node;
    }
    #endregion

    #region [Properties]
    public Node Node { get { return node; } internal set { node = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for CaptionCreating event.
  /// </summary>
  public class CaptionCreatingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Rect rect;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    public CaptionCreatingEventArgs(Rect rect)
    {
      // Same rebuild as in NodeCreatingEventArgs, and the same rule applies to changing Rect:
      // assign a whole new value.
      Rect = new Rect(rect.Location, rect.Size);
      Cancel = new CancelEventArgs(false);
    }
    #endregion

    #region [Properties]
    public Rect Rect { get { return rect; } set { rect = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for CaptionCreated event.
  /// </summary>
  public class CaptionCreatedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Caption caption;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Reports the created caption and carries no Cancel.
    /// </summary>
    public CaptionCreatedEventArgs(Caption caption)
    {
      Caption = caption;
    }
    #endregion

    #region [Properties]
    public Caption Caption { get { return caption; } internal set { caption = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for LinkCreating event.
  /// </summary>
  public class LinkCreatingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Node org;
    private Node dst;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Same shape as BeforeAddLinkEventArgs: both ends are fixed for outside code, and Cancel
    /// starts not cancelled.
    /// </summary>
    public LinkCreatingEventArgs(Node org, Node dst)
    {
      Org = org;
      Dst = dst;
      Cancel = new CancelEventArgs(false);
    }
    #endregion

    #region [Properties]
    public Node Org { get { return org; } internal set { org = value; } }
    public Node Dst { get { return dst; } internal set { dst = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for LinkCreated event.
  /// </summary>
  public class LinkCreatedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Link link;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Reports the created link and carries no Cancel.
    /// </summary>
    public LinkCreatedEventArgs(Link link)
    {
      Link = link;
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for NodeDeleting event.
  /// </summary>
  public class NodeDeletingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Node node;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Cancel is assigned before Node here, the reverse of the creating arguments; the order
    /// changes nothing, because the setters only store.
    /// </summary>
    public NodeDeletingEventArgs(Node node)
    {
      Cancel = new CancelEventArgs(false);
      Node = node;
    }
    #endregion

    #region [Properties]
    public Node Node { get { return node; } internal set { node = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for NodeDeleted event.
  /// </summary>
  public class NodeDeletedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Node node;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Reports the node and carries no Cancel.
    /// </summary>
    public NodeDeletedEventArgs(Node node)
    {
      Node = node;
    }
    #endregion

    #region [Properties]
    public Node Node { get { return node; } internal set { node = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for CaptionDeleting event.
  /// </summary>
  public class CaptionDeletingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Caption caption;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Same pattern as NodeDeletingEventArgs, with a Caption in place of the node.
    /// </summary>
    public CaptionDeletingEventArgs(Caption caption)
    {
      Cancel = new CancelEventArgs(false);
      Caption = caption;
    }
    #endregion

    #region [Properties]
    public Caption Caption { get { return caption; } internal set { caption = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for CaptionDeleted event.
  /// </summary>
  public class CaptionDeletedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Caption caption;
    #endregion

    #region [Contructors]
    public CaptionDeletedEventArgs(Caption caption)
    {
      // Reports the caption and carries no Cancel.
      Caption = caption;
    }
    #endregion

    #region [Properties]
    public Caption Caption { get { return caption; } internal set { caption = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for LinkDeleting event.
  /// </summary>
  public class LinkDeletingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Link link;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Same pattern as NodeDeletingEventArgs, with a Link in place of the node.
    /// </summary>
    public LinkDeletingEventArgs(Link link)
    {
      Cancel = new CancelEventArgs(false);
      Link = link;
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for LinkDeleted event.
  /// </summary>
  public class LinkDeletedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Link link;
    #endregion

    #region [Contructors]
    public LinkDeletedEventArgs(Link link)
    {
      // Reports the link and carries no Cancel.
      Link = link;
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for DstChanging event.
  /// </summary>
  public class DstChangingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Link link;
    private Node dst;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Both the link and the node are stored as passed and are read-only outside the assembly; only
    /// Cancel can be changed by a handler.
    /// </summary>
    public DstChangingEventArgs(Link link, Node dst)
    {
      Cancel = new CancelEventArgs(false);
      Link = link;
      Dst = dst;
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    public Node Dst { get { return dst; } internal set { dst = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for OrgChanging event.
  /// </summary>
  public class OrgChangingEventArgs : EventArgs
  {
    #region [Private Fields]
    private Link link;
    private Node org;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Mirrors DstChangingEventArgs, with the node stored as Org.
    /// </summary>
    public OrgChangingEventArgs(Link link, Node org)
    {
      Cancel = new CancelEventArgs(false);
      Link = link;
      Org = org;
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    public Node Org { get { return org; } internal set { org = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for DstChanged event.
  /// </summary>
  public class DstChangedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Link link;
    private Node oldDst;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Keeps the previous node as OldDst and, unlike the created and deleted arguments, also
    /// carries a Cancel.
    /// </summary>
    public DstChangedEventArgs(Link link, Node oldDst)
    {
      Cancel = new CancelEventArgs(false);
      Link = link;
      OldDst = oldDst;
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    public Node OldDst { get { return oldDst; } internal set { oldDst = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for OrgChanged event.
  /// </summary>
  public class OrgChangedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Link link;
    private Node oldOrg;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Mirrors DstChangedEventArgs, with the previous node kept as OldOrg.
    /// </summary>
    public OrgChangedEventArgs(Link link, Node oldOrg)
    {
      Cancel = new CancelEventArgs(false);
      Link = link;
      OldOrg = oldOrg;
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    public Node OldOrg { get { return oldOrg; } internal set { oldOrg = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for SelectedItemsLayouting event.
  /// </summary>
  public class SelectedItemsLayoutingEventArgs : EventArgs
  {
    #region [Private Fields]
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Carries no item; Cancel is its only content.
    /// </summary>
    public SelectedItemsLayoutingEventArgs()
    {
      Cancel = new CancelEventArgs(false);
    }
    #endregion

    #region [Properties]
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for SelectedItemsRotating event.
  /// </summary>
  public class SelectedItemsRotatingEventArgs : EventArgs
  {
    #region [Private Fields]
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Same as SelectedItemsLayoutingEventArgs: Cancel is the only content.
    /// </summary>
    public SelectedItemsRotatingEventArgs()
    {
      Cancel = new CancelEventArgs(false);
    }
    #endregion

    #region [Properties]
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// Contains arguments for SelectedLinkStretching event.
  /// </summary>
  public class SelectedLinkStretchingEventArgs : RoutedEventArgs
  {
    #region [Private Fields]
    private Link link;
    private CancelEventArgs cancel;
    #endregion

    #region [Contructors]
    /// <summary>
    /// The base RoutedEventArgs constructor used here leaves RoutedEvent unset, so it must be
    /// assigned before the arguments are passed to RaiseEvent, which throws on a null RoutedEvent.
    /// </summary>
    public SelectedLinkStretchingEventArgs(Link link)
    {
      Link = link;
      Cancel = new CancelEventArgs(false);
    }
    #endregion

    #region [Properties]
    public Link Link { get { return link; } internal set { link = value; } }
    public CancelEventArgs Cancel { get { return cancel; } set { cancel = value; } }
    #endregion
  }

  /// <summary>
  /// An exception that is thrown when a problem with the AddFlow component occurs.
  /// </summary>
  public class AddFlowException : ApplicationException
  {
    /// <summary>
    /// Derives from ApplicationException and only forwards the message; no constructor takes an
    /// inner exception.
    /// </summary>
    public AddFlowException(string message)
      : base(message)
    {
    }
  }
}

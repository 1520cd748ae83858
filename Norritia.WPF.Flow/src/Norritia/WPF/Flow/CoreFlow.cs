using System;
using System.ComponentModel;
using System.Windows;

namespace Norritia.WPF.Flow
{
  ///<summary>
  /// Event arguments for the selected nodes layouting event.
  ///</summary>
  public class SelectedNodesLayoutingEventArgs : EventArgs
  {
    private Point mousePosition;
    private CancelEventArgs cancel;
    
    ///<summary>
    /// Constructs a SelectedNodesLayoutingEventArgs given a mouse position.
    ///</summary>
    public SelectedNodesLayoutingEventArgs(Point mousePosition)
    {
      // Starts not cancelled, so a handler can set Cancel.Cancel directly; the public setter also
      // lets a handler swap in its own CancelEventArgs.
      Cancel = new CancelEventArgs(false);
      MousePosition = mousePosition;
    }
    
    ///<summary>
    /// Specifies the mouse position, to calculate the distance
    ///  and then update the size of the nodes.
    ///</summary>
    public Point MousePosition
    {
      get { return this.mousePosition; }
      // Internal, so handlers outside this assembly can only read the position; Cancel is the one
      // thing they can change.
      internal set { this.mousePosition = value; }
    }
    
    ///<summary>
    /// Stores a value indicating whether the updation of the nodes size should be 
    ///  cancelled or not.
    ///</summary>
    public CancelEventArgs Cancel
    {
      get { return this.cancel; }
      set { this.cancel = value; }
    }
  }
  
  ///<summary>
  /// Event arguments for the selected nodes rotating event.
  ///</summary>
  public class SelectedNodesRotatingEventArgs : EventArgs
  {
    private double angle;
    private CancelEventArgs cancel;
    
    ///<summary>
    /// Constructs a SelectedNodesRotatingEventArgs given a rotation angle.
    ///</summary>
    public SelectedNodesRotatingEventArgs(double angle)
    {
      // Same default as the layouting args: rotation goes ahead unless a handler sets
      // Cancel.Cancel.
      Cancel = new CancelEventArgs(false);
      Angle = angle;
    }
    
    ///<summary>
    /// Specifies the rotation angle.
    ///</summary>
    public double Angle
    {
      get { return this.angle; }
      // Internal like MousePosition, so handlers can cancel but not alter the angle.
      internal set { this.angle = value; }
    }
    
    ///<summary>
    /// Stores a value indicating whether the rotating of the nodes should be cancelled or not.
    ///</summary>
    public CancelEventArgs Cancel
    {
      get { return this.cancel; }
      set { this.cancel = value; }
    }
  }
}

using System.Windows;

namespace Norritia.WPF.Flow
{
  ///<summary>
  /// Defines the text position of links.
  ///</summary>       
  public enum LinkTextPosition
  {
    ///<summary>
    /// The text at the middle of the link (on the middle segment, for a link having more than one segment).
    ///</summary>
    MiddleSegment,

    ///<summary>
    /// The text at the middle of the link line.
    ///</summary>
    MiddleLine,

    ///<summary>
    /// The text at the middle of the link (on the middle segment, for a link having more than one segment).
    ///</summary>
    MiddleSegmentOriented,

    ///<summary>
    /// The text at the middle of the link line but in the direction of it.
    ///</summary>
    MiddleLineOriented,    
  }
  
  ///<summary>
  /// Defines the text position of nodes.
  ///</summary>
  public enum NodeTextPosition
  {
    ///<summary>
    /// The text at the left side of the node, at the top.
    ///</summary>
    LeftJustifyTOP,
    
    ///<summary>
    /// The text at the left side of the node, at the middle.
    ///</summary>
    LeftJustifyMIDDLE,
    
    ///<summary>
    /// The text at the left side of the node, at the bottom.
    ///</summary>
    LeftJustifyBOTTOM,

    ///<summary>
    /// The text at the right side of the node, at the top.
    ///</summary>
    RightJustifyTOP,
    
    ///<summary>
    /// The text at the right side of the node, at the middle.
    ///</summary>
    RightJustifyMIDDLE,
    
    ///<summary>
    /// The text at the right side of the node, at the bottom.
    ///</summary>
    RightJustifyBOTTOM,
    
    ///<summary>
    /// The text at the center of the node, at the top.
    ///</summary>
    CenterTOP,
    
    ///<summary>
    /// The text at the middle of the node.
    ///</summary>
    CenterMIDDLE,

    ///<summary>
    /// The text at the center of the node, at the bottom.
    ///</summary>
    CenterBOTTOM
  }
}

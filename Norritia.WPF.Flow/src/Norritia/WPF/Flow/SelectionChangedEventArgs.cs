using System;

namespace Norritia.WPF.Flow
{
  /// <summary>
  /// Contains arguments for SelectionChanged event.
  /// </summary>
  public class SelectionChangedEventArgs : EventArgs
  {
    #region [Private Fields]
    private Item item;
    #endregion

    #region [Contructors]
    /// <summary>
    /// Initializes a new instance of the <see cref="SelectionChangedEventArgs"/> class.
    /// </summary>
    /// <param name="item">The <see cref="Item"/>.</param>
    public SelectionChangedEventArgs(Item item)
    {
      Item = item;
    }
    #endregion

    #region [Properties]
    /// <summary>
    /// Gets the <see cref="Item"/>.
    /// </summary>
    /// <value>The <see cref="Item"/>.</value>
    public Item Item { get { return item; } internal set { item = value; } }
    #endregion
  }
}

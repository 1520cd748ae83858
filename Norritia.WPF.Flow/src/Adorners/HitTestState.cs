/*
 * Holds the item found by a hit test on the flow control; the item set starts as selectable items,
 * and only HitItem is exposed.
 */
using System.Windows;
using System.Windows.Controls;
namespace Adorners
{
  internal class HitTestState
  {
    private Norritia.WPF.Flow.AddFlow flow;
    private Norritia.WPF.Flow.Item hitItem;
    private Norritia.WPF.Flow.ItemSet itemSet = Norritia.WPF.Flow.ItemSet.SelectableItems;

    public HitTestState(Norritia.WPF.Flow.AddFlow flow)
    {
      this.flow = flow;
    }

    internal Norritia.WPF.Flow.Item HitItem { get { return hitItem; } set { hitItem = value; } }
  }
}

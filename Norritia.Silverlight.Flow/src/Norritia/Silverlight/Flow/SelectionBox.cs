/*
 * A templated control whose default style and template come from its own type, hidden from
 * designers.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Norritia.Silverlight.Flow
{
    [DesignTimeVisible(false)]
    public class SelectionBox : Control
    {
        public SelectionBox()
            : base()
        {
            DefaultStyleKey = typeof(SelectionBox);
        }
    }
}

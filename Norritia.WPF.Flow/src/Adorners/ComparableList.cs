/*
 * A List<object> that carries a Comparer<object> in a protected field for derived types; it uses
 * the default comparer unless one is passed in.
 */
using Adorners;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace Adorners
{
    internal class ComparableList : List<object>
    {
        protected Comparer<object> comparer;

        internal ComparableList()
            : this(Comparer<object>.Default)
        {
        }

        internal ComparableList(Comparer<object> comparer)
        {
            this.comparer = comparer;
        }
    }
}

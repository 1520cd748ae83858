using System;
using System.ComponentModel;

namespace Norritia.WPF.Flow.Layout
{
    /// <summary>
    /// Step event args class
    /// </summary>
	public class StepEventArgs : EventArgs
    {
		/// <summary>
		/// A CancelEventArgs is used as a shared cancel flag, so a handler can set Cancel.Cancel to
		/// true to stop the steps.
		/// </summary>
		private CancelEventArgs _cancel;
		private Int32 _iteration;

        /// <summary>
        /// Initialize an instance of the StepEventArgs class
        /// </summary>
		/// <param name="iteration">iteration number</param>
        public StepEventArgs(Int32 iteration)
        {
            // The setter is internal, so handlers can read the iteration but cannot change it.
            this.Iteration = iteration;
            // Starts as not cancelled, so the layout continues unless a handler asks it to stop.
            this.Cancel = new CancelEventArgs(false);
        }

        /// <summary>
        /// Get/set cancel flag
        /// </summary>
		public CancelEventArgs Cancel
        {
            get
            {
                return this._cancel;
            }
            // Public setter, so a handler can replace the flag object; it may then become null.
            set
            {
                this._cancel = value;
            }
        }

        /// <summary>
        /// Current iteration count
        /// </summary>
		public Int32 Iteration
        {
            get
            {
                return this._iteration;
            }
            internal set
            {
                this._iteration = value;
            }
        }
    }
}

namespace Norritia.WPF.Flow.Layout
{
	/// <summary>
    /// Orientation enumeration
    /// </summary>
    public enum Orientation
    { 
        /// <summary>
        /// North orientation
        /// </summary>
        North = 0, 

        /// <summary>
        /// East orientation
        /// </summary>
        East = 1, 

        /// <summary>
        /// South orientation
        /// </summary>
        South = 2, 

        /// <summary>
        /// West orientation
        /// </summary>
        West = 3
    }
}

namespace Norritia.WPF.Flow.Layout
{
	/// <summary>
    /// Series-parallel drawing style enumeration
    /// </summary>
    public enum SPDrawingStyle
    { 
        /// <summary>
        /// Bus orthogonal drawing
        /// </summary>
        BusOrthogonalDrawing = 0, 

        /// <summary>
        /// Straight line drawing
        /// </summary>
        StraightLine = 1, 

        /// <summary>
        /// Visibility drawing
        /// </summary>
        VisibilityDrawing = 2
    }
}

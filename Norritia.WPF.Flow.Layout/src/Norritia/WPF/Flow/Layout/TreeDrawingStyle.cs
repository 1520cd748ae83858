namespace Norritia.WPF.Flow.Layout
{
	/// <summary>
    /// Tree drawing style enumeration
    /// </summary>
    public enum TreeDrawingStyle
    { 
        /// <summary>
        /// Layered drawing
        /// </summary>
        Layered = 0, 

        /// <summary>
        /// Radial drawing
        /// </summary>
        Radial = 1
    }
}

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Style of the line drawn for a Link
    /// </summary>
    public enum LineStyle
    {
        /// <summary>
        /// PowerPoint like polyline
        /// </summary>
        Polyline,
        /// <summary>
        /// Bezier curve
        /// </summary>
        Bezier,
        /// <summary>
        /// Spline curve
        /// </summary>
        Spline,
        /// <summary>
        /// Polyline saved in Database. Not available for link.
        /// </summary>
        Database,
        /// <summary>
        /// User defined Polyline. Not available for link.
        /// </summary>
        Orthogonal,
        /// <summary>
        /// Segments are : Vertical then Horizontal
        /// </summary>
        VH,
        /// <summary>
        /// Segments are : Horizontal then Vertical
        /// </summary>
        HV,
        /// <summary>
        /// Segments are : Vertical then Horizontal then Vertical
        /// </summary>
        VHV,
        /// <summary>
        /// Segments are : Horizontal then Vertical then Horizontal
        /// </summary>
        HVH,
        /// <summary>
        /// Segments are : Vertical then Horizontal then Vertical then Horizontal
        /// </summary>
        VHVH,
        /// <summary>
        /// Segments are : Horizontal then Vertical then Horizontal then Vertical
        /// </summary>
        HVHV,
        /// <summary>
        /// Segments are : Vertical then Horizontal then Vertical then Horizontal then Vertical
        /// </summary>
        VHVHV,
        /// <summary>
        /// Segments are : Horizontal then Vertical then Horizontal then Vertical then Horizontal
        /// </summary>
        HVHVH,
        /// <summary>
        /// Segments are : Vertical then Horizontal then Vertical then Horizontal then Vertical then Horizontal
        /// </summary>
        VHVHVH,
        /// <summary>
        /// Segments are : Horizontal then Vertical then Horizontal then Vertical then Horizontal then Vertical
        /// </summary>
        HVHVHV,
        /// <summary>
        /// Segments are : Vertical then Horizontal then Vertical then Horizontal then Vertical then Horizontal then Vertical
        /// </summary>
        VHVHVHV,
        /// <summary>
        /// Segments are : Horizontal then Vertical then Horizontal then Vertical then Horizontal then Vertical then Horizontal
        /// </summary>
        HVHVHVH,
    }
}

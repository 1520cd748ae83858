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
        /// Database diagram line: a horizontal stub out of each node, joined by a straight segment
        /// </summary>
        Database,
        /// <summary>
        /// Horizontal and vertical segments (HVH or VHV, along the longer distance), rebuilt from the ends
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

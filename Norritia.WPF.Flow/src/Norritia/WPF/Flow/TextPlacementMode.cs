namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Middle text location for link
    /// </summary>
    public enum TextPlacementMode
    {
        /// <summary>
        /// Place text in the middle segment of a link
        /// </summary>
        MiddleSegment,
        /// <summary>
        /// Place text on the middle line of a link
        /// </summary>
        MiddleLine
    }
}

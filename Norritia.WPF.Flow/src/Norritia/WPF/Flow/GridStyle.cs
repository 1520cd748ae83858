namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Grid lines style
    /// </summary>
    public enum GridStyle
    {
        /// <summary>
        /// Draw a line every GridLinesInterval for major lines
        /// </summary>
        Pixels,
        /// <summary>
        /// Draw solid lines
        /// </summary>
        Lines,
        /// <summary>
        /// Draw dotted lines
        /// </summary>
        DottedLines
    }
}

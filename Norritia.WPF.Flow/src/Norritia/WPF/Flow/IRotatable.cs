namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Base interface for Rotatable items that can be rotated
    /// </summary>
    public interface IRotatable
    {
        /// <summary>
        /// Get or Set the value of rotation angle
        /// </summary>
        double RotationAngle { get; set; }
        
        /// <summary>
        /// Determine if item is Rotatable or not
        /// </summary>
        bool IsRotatable { get; set; }
    }
}

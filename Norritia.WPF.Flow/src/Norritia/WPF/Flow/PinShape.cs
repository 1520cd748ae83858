/*
 * Defines the two shapes a pin can take: circle or square.
 */
namespace Norritia.WPF.Flow
{
    public enum PinShape
    {
        Circle,
        Square
    }
}

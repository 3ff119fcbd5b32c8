/*
 * Lists the X, Y and Z axes plus their inverted directions.
 */
namespace Ixvirex
{
    public enum PartDirection
    {
        AxisX,
        AxisY,
        AxisZ,
        AxisInvX,
        AxisInvY,
        AxisInvZ,
    }
}

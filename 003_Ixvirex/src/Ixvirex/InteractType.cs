/*
 * Kinds of interaction: none, rescue, grenade pickup, supply opening or construction.
 */
namespace Ixvirex{
    public enum InteractType
    {
        None,
        Rescue,
        PickGranade,
        OpenSupply,
        Construct
    }
}

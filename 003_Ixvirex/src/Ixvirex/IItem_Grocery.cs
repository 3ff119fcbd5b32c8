namespace Ixvirex
{
    /// <summary>
    /// A row of the item table seen as a grocery (consumable, battle item, material): the columns those callers read.
    /// Data_Item implements it.
    /// </summary>
    public interface IItem_Grocery
    {
        string IconId { get; }
        string ModelId { get; }
        string UseEffect { get; }
        string ExplosionEffect { get; }
        string ExplosionSound { get; }
        int Level { get; }
        int Type { get; }
        string Value { get; }
        int Value2 { get; }
        int Expire { get; }
        int MaxStack { get; }
        int Exist { get; }
        int SellPrice { get; }
        float ExplosionRadius { get; }
        float Damage { get; }
        float DetectRadius { get; }
        float EffectRadius { get; }
        float ColdDownTime { get; }
        string UseAnim { get; }
        string FilterType { get; }
        int Rank { get; }
        int BuyCurrency1 { get; }
        int BuyPrice1 { get; }
        int BuyCurrency2 { get; }
        int BuyPrice2 { get; }
        int BuyPath { get; }
    }
}

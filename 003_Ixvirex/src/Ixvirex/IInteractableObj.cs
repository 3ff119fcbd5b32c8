namespace Ixvirex
{
    /// <summary>
    /// Something the local player can interact with by holding the interact button
    /// (InteractionManager picks the best one in reach).
    /// </summary>
    public interface IInteractableObj
    {
        InteractType GetItemType();
        /// <summary>How long the interaction has to be held, in seconds.</summary>
        float GetInteractTime();
        bool CanInteract();
        void InteractInit();
        void InteractSuccess();
    }
}

namespace Ixvirex
{
    /// <summary>
    /// Loads an icon (falling back to a default one) into its image and says when it is done.
    /// </summary>
    public interface IIconLoader
    {
        System.Action Event_Loaded { get; set; }

        void Load(string _iconPath, string _defaultIconPath = "");
    }
}

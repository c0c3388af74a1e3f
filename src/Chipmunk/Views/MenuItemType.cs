namespace Chipmunk.Views
{
    /// <summary>
    /// The values of MenuPageItem.TargetType: which entry of the menu an item is.
    /// </summary>
    public static class MenuItemType
    {
        public const int Settings = 0;
        public const int MessageTransportation = 1;
        public const int SignOut = 2;
        public const int Help = 3;
        public const int Feedback = 4;
    }
}

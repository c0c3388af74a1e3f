/*
 * Holds a menu entry's title and target kind, and picks an icon for that kind from the
 * application's resources each time Icon is read, so it follows later TargetType changes.
 */
namespace Chipmunk.Views
{
    public class MenuPageItem
    {
        public MenuPageItem()
        {
            Title = "title";
            // Falls under the default case in Icon, so the entry shows "tab_settings".
            TargetType = MenuItemType.Settings;
        }
   
        
        public string Title { get; set; }

        public int TargetType { get; set; }

        public Microsoft.Maui.Controls.OnPlatform<ImageSource> Icon
        {
            get
            {
                string imageName = string.Empty;
                // Kinds not matched below, including Settings, use the settings icon.
                switch (TargetType)
                {
                    case MenuItemType.MessageTransportation:
                        imageName = "chat";
                        break;
                    case MenuItemType.SignOut:
                        imageName = "logout";
                        break;
                    case MenuItemType.Help:
                        imageName = "help";
                        break;
                    case MenuItemType.Feedback:
                        imageName = "feedback";
                        break;
                    default:
                        imageName = "tab_settings";
                        break;
                }
                // The cast fails if the resource under that key is not an OnPlatform of
                // ImageSource.
                return (Microsoft.Maui.Controls.OnPlatform<ImageSource>)Application.Current.Resources[imageName];
            }
        }

        public MenuPageItem(string title, int targetType)
        {
            Title = title;
            TargetType = targetType;
        }
    }
}

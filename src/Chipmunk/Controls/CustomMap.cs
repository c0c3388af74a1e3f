/*
 * Map and pin subclasses for the app's maps: the map adds nothing to its base, while the pin
 * carries an ImageSource stored through a BindableProperty, so pages can set it by binding as well
 * as directly.
 */
namespace Chipmunk.Controls;

public class CustomMap : Microsoft.Maui.Controls.Maps.Map
{
    public CustomMap()
    {
    }
}

public class CustomPin : Microsoft.Maui.Controls.Maps.Pin
{
    public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
                                                                nameof(ImageSource),
                                                                typeof(ImageSource),
                                                                typeof(CustomPin));

    public ImageSource ImageSource
    {
        get => (ImageSource)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }
}

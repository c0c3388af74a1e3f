using Microsoft.Maui.Controls;

namespace Ralriren.Apps.Shared.Controls
{
    /// <inheritdoc cref="Entry" />
    public class ExtendedEntry : Entry
    {        
        /// <summary>Bindable property for <see cref="Image" />.</summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(string), typeof(ExtendedEntry), string.Empty, BindingMode.OneWay);
        /// <summary>Gets or sets the image</summary>
        public string Image { get => (string)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
    }
}

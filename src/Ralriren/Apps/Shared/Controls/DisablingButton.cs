using Microsoft.Maui.Controls;

namespace Ralriren.Apps.Shared.Controls
{
    /// <summary>
    /// A button that shows <see cref="DisabledStyle" /> while it is disabled and its own Style
    /// otherwise.
    /// </summary>
    public class DisablingButton : Button
    {
        /// <summary>Bindable property for <see cref="DisabledStyle" />.</summary>
        public static readonly BindableProperty DisabledStyleProperty = BindableProperty.Create(nameof(DisabledStyle), typeof(Style), typeof(DisablingButton), null,
            propertyChanged: (bindable, oldValue, newValue) => ((DisablingButton)bindable).ApplyStyle());

        /// <summary>Gets or sets the style used while the button is disabled</summary>
        public Style DisabledStyle { get => (Style)GetValue(DisabledStyleProperty); set => SetValue(DisabledStyleProperty, value); }

        Style enabledStyle;
        bool applyingStyle;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == StyleProperty.PropertyName && !applyingStyle)
            {
                enabledStyle = Style;
                ApplyStyle();
            }
            else if (propertyName == IsEnabledProperty.PropertyName)
            {
                ApplyStyle();
            }
        }

        void ApplyStyle()
        {
            Style wanted = !IsEnabled && DisabledStyle != null ? DisabledStyle : enabledStyle;
            if (wanted == null || Style == wanted)
            {
                return;
            }
            applyingStyle = true;
            Style = wanted;
            applyingStyle = false;
        }
    }
}

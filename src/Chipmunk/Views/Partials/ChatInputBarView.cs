/*
 * Builds a two-column bar: a chat entry that fills the remaining width and a 40-unit send image
 * button. The entry's text binds two-way to TextToSend on whatever BindingContext the view
 * inherits. The button calls OnSendCommand only when that context is a
 * MessageTransportationPageViewModel. UnFocusEntry lets the owning page take focus away from the
 * entry.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Localization;

namespace Chipmunk.Views.Partials
{
    /// <summary>
    /// The bar under the chat: an entry bound to the page's TextToSend and a send button.
    /// </summary>
    public class ChatInputBarView : ContentView
    {
        readonly Entry chatTextInput;

        public ChatInputBarView()
        {
            chatTextInput = new Entry
            {
                Placeholder = Translations.TypeMessageHere,
                TextColor = Colors.Black,
                Keyboard = Keyboard.Chat,
                HorizontalOptions = LayoutOptions.Fill
            };
            chatTextInput.SetBinding(Entry.TextProperty, new Binding(nameof(MessageTransportationPageViewModel.TextToSend), BindingMode.TwoWay));

            var sendButton = new ImageButton { BackgroundColor = Colors.Transparent, WidthRequest = 40, HeightRequest = 40 };
            // A dynamic resource, so the button's image follows the "sent" resource and updates if
            // that resource is replaced.
            sendButton.SetDynamicResource(ImageButton.SourceProperty, "sent");
            SemanticProperties.SetDescription(sendButton, Translations.Send);
            sendButton.Clicked += SendButton_Clicked;

            var grid = new Grid { ColumnSpacing = 5, Padding = new Thickness(10, 5, 0, 5) };
            // The star column takes all remaining width for the entry, and the auto column takes
            // only what the button needs.
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            grid.Add(chatTextInput, 0);
            grid.Add(sendButton, 1);
            Content = grid;
        }

        /// <summary>
        /// When BindingContext is null or any other type, a click does nothing.
        /// </summary>
        void SendButton_Clicked(object sender, EventArgs e)
        {
            (BindingContext as MessageTransportationPageViewModel)?.OnSendCommand();
        }

        public void UnFocusEntry()
        {
            chatTextInput.Unfocus();
        }
    }
}

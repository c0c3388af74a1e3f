/*
 * Wraps one Entry in a gray one-pixel border and exposes the entry's settings as bindable
 * properties. Each property's change callback copies the new value onto the inner entry. Text is
 * the only value that also flows back: Entry_TextChanged writes the typed text into Text, raises
 * the control's own TextChanged event and runs TextChangedCommand. Pressing return looks up the
 * element named by NextEntryName and focuses its inner entry, so several controls on one page can
 * be chained.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Chipmunk.Controls
{
    /// <summary>
    /// An entry inside an outline. Return moves the focus to the element named by NextEntryName.
    /// </summary>
    public class OutlinedEntryControl : ContentView
    {
        /// <summary>
        /// Text is two-way by default, so a bound view model receives what the user types. When
        /// typing sets Text, this callback writes the same string back to the entry. The entry
        /// already holds that string, so the write does not raise TextChanged again and there is no
        /// loop.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(OutlinedEntryControl), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((OutlinedEntryControl)b).entry.Text = (string)n);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(OutlinedEntryControl), null,
            propertyChanged: (b, o, n) => ((OutlinedEntryControl)b).entry.Placeholder = (string)n);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(OutlinedEntryControl), null,
            propertyChanged: (b, o, n) => ((OutlinedEntryControl)b).entry.TextColor = (Color)n);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(OutlinedEntryControl), Keyboard.Default,
            propertyChanged: (b, o, n) => ((OutlinedEntryControl)b).entry.Keyboard = (Keyboard)n);
        /// <summary>
        /// The 14 default is also copied onto the entry in the constructor. The other properties
        /// reach the entry only when they change, so until then the entry keeps its own defaults.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(OutlinedEntryControl), 14d,
            propertyChanged: (b, o, n) => ((OutlinedEntryControl)b).entry.FontSize = (double)n);
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(OutlinedEntryControl), false,
            propertyChanged: (b, o, n) => ((OutlinedEntryControl)b).entry.IsPassword = (bool)n);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(OutlinedEntryControl), ReturnType.Default,
            propertyChanged: (b, o, n) => ((OutlinedEntryControl)b).entry.ReturnType = (ReturnType)n);
        /// <summary>
        /// TextChangedCommand and NextEntryName have no callback because they are read only when
        /// the entry raises an event.
        /// </summary>
        public static readonly BindableProperty TextChangedCommandProperty = BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(OutlinedEntryControl));
        public static readonly BindableProperty NextEntryNameProperty = BindableProperty.Create(nameof(NextEntryName), typeof(string), typeof(OutlinedEntryControl));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        /// <summary>
        /// Lets XAML give FontSize as a named size as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ICommand TextChangedCommand { get => (ICommand)GetValue(TextChangedCommandProperty); set => SetValue(TextChangedCommandProperty, value); }
        public string NextEntryName { get => (string)GetValue(NextEntryNameProperty); set => SetValue(NextEntryNameProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Created in the constructor and never replaced, so the property callbacks use it without
        /// a null check.
        /// </summary>
        readonly Entry entry;

        public OutlinedEntryControl()
        {
            // Copying FontSize here makes the entry start at 14, the control's default, because no
            // callback runs for a default value.
            entry = new Entry { FontSize = FontSize };
            entry.TextChanged += Entry_TextChanged;
            entry.Completed += Entry_Completed;
            Content = new Border
            {
                Stroke = Colors.Gray,
                StrokeThickness = 1,
                Padding = new Thickness(8, 0),
                Content = entry
            };
        }

        /// <summary>
        /// Text is updated first, so bindings already hold the new text when event listeners and
        /// the command run.
        /// </summary>
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Text = e.NewTextValue;
            TextChanged?.Invoke(this, e);
            // The new text is passed to CanExecute, so a command can refuse some values and is
            // then not run for them.
            if (TextChangedCommand != null && TextChangedCommand.CanExecute(e.NewTextValue))
            {
                TextChangedCommand.Execute(e.NewTextValue);
            }
        }

        /// <summary>
        /// Null or empty NextEntryName ends the chain. FindByName searches the name scope this
        /// control belongs to. If the name is missing or names something other than an
        /// OutlinedEntryControl, the cast gives null and nothing is focused. Because entry is
        /// private to the class, this method can reach another instance's entry directly.
        /// </summary>
        void Entry_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(NextEntryName))
            {
                return;
            }
            (this.FindByName(NextEntryName) as OutlinedEntryControl)?.entry.Focus();
        }
    }
}

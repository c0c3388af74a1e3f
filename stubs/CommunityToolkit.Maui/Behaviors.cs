// Stand-in for CommunityToolkit.Maui's behaviors: EventToCommandBehavior runs its command when the named event fires; StatusBarBehavior holds the status bar colour.
using System.Reflection;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            // Behaviors get no binding context of their own: follow the view's unless one was given.
            if (!IsSet(BindingContextProperty))
                SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));

            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            eventInfo?.RemoveEventHandler(bindable, handler);
            eventInfo = null;
            handler = null;
            RemoveBinding(BindingContextProperty);
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object sender, object eventArgs)
        {
            if (Command?.CanExecute(eventArgs) == true)
                Command.Execute(eventArgs);
        }
    }

    public class StatusBarBehavior : Behavior<Page>
    {
        /// <summary>The phone's status bar colour while the page shows (this device has no status bar to paint).</summary>
        public Color StatusBarColor { get; set; } = Colors.Transparent;
    }
}

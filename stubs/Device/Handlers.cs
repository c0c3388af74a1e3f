// Stands in for the phone: the platform's handlers (no native views: each PlatformView is a plain object), its MauiContext and its platform services.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace PhoneStandIn;

/// <summary>Handler of the application and the window.</summary>
sealed class PhoneElementHandler : ElementHandler<IElement, object>
{
    public PhoneElementHandler() : base(new PropertyMapper<IElement, PhoneElementHandler>()) { }

    protected override object CreatePlatformElement() => new object();
}

/// <summary>Handler of each shown page; for a NavigationPage it completes the navigation the page requests.</summary>
sealed class PhonePageHandler : ViewHandler<IView, object>
{
    static readonly CommandMapper<IView, PhonePageHandler> Commands = new()
    {
        ["RequestNavigation"] = (handler, view, request) => handler.phone.Navigated((IStackNavigation)view, (NavigationRequest)request!),
    };

    readonly Phone phone;

    public PhonePageHandler(Phone phone) : base(new PropertyMapper<IView, PhonePageHandler>(), Commands)
    {
        this.phone = phone;
    }

    protected override object CreatePlatformView() => new object();
}

/// <summary>
/// The services handlers see through their MauiContext: the app's, plus what the platform supplies
/// (the alert dialogs, as MAUI's keyed services, and an animation clock on the UI thread).
/// </summary>
sealed class PhoneServices : IServiceProvider, IKeyedServiceProvider
{
    readonly IServiceProvider app;
    readonly Dictionary<object, object> keyed;
    readonly IAnimationManager animations;

    public PhoneServices(IServiceProvider app, Phone phone, UiThread ui)
    {
        this.app = app;
        animations = new AnimationManager(new UiTicker(ui));
        keyed = new()
        {
            ["Microsoft.Maui.Controls.DisplayAlert"] = new Func<Page, AlertArguments, Task<bool>>(phone.ShowAlert),
            ["Microsoft.Maui.Controls.DisplayActionSheet"] = new Func<Page, ActionSheetArguments, Task<string>>(phone.ShowActionSheet),
            ["Microsoft.Maui.Controls.DisplayPrompt"] = new Func<Page, PromptArguments, Task<string>>(phone.ShowPrompt),
        };
    }

    public object? GetService(Type serviceType) =>
        serviceType == typeof(IAnimationManager) ? animations : app.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        serviceKey != null && keyed.TryGetValue(serviceKey, out var s) && serviceType.IsInstanceOfType(s)
            ? s
            : (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for type '{serviceType}' has been registered.");
}

/// <summary>The platform's named font sizes ("Small", "Medium"... in XAML), in the phone's points.</summary>
sealed class PhoneFontSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Caption => 12,
        NamedSize.Header => 96,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        _ => 14,
    };
}

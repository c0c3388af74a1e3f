/*
 * Assembles a three-tab page in code, with tabs for student details, transportation stops and
 * scans, and binds it to a view model created for one student id. InitializeComponent adds the
 * tabs in a fixed order, and the constructors may then remove the scans tab by index, so the two
 * must agree. Each tab binds its lists, visibility flags and the shared IsBusy overlay to the view
 * model; the list rows come from the template builders of the same partial class. Color and icon
 * keys are read from the application resources and skipped when absent.
 */
using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;
using System;
using Microsoft.Maui.Layouts;
using AndroidTabbedPage = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage;
using ToolbarPlacement = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.ToolbarPlacement;

namespace Chipmunk.Views;

public partial class StudentInfoPage : TabbedPage
{
    /// <summary>
    /// Created in the constructor and set as the BindingContext; OnAppearing forwards to it, so it
    /// must be assigned before the page appears.
    /// </summary>
    private StudentInfoPageViewModel studentInfoPageViewModel;

    public StudentInfoPage()
    {
        Logger.EnterPageLog("");
        InitializeComponent();
        // Guid.Empty is passed when no student id is given.
        studentInfoPageViewModel = new StudentInfoPageViewModel(Guid.Empty);
        BindingContext = studentInfoPageViewModel;

        if (!Models.XamSettings.ShowStudentScans)
        {
            // Index 2 assumes the scans tab is the third tab built in InitializeComponent; reordering tabs
            // would remove the wrong one.
            Children.RemoveAt(2);
        }
    }

    public StudentInfoPage(Guid studentGuid)
    {
        // InitializeComponent runs first, so all three tabs exist before the scans tab may be
        // removed.
        InitializeComponent();
        studentInfoPageViewModel = new StudentInfoPageViewModel(studentGuid);
        BindingContext = studentInfoPageViewModel;
        if (!Models.XamSettings.ShowStudentScans)
        {
            // Follows the same index rule as the parameterless constructor.
            Children.RemoveAt(2);
        }
    }
    protected override async void OnAppearing()
    {
		// Calls the base first, then awaits the view model's OnAppearing. The page is already
		// visible while that runs, and any IsBusy flag the view model raises shows the overlays
		// over the tabs.
		base.OnAppearing();
        await studentInfoPageViewModel.OnAppearing();
    }

	/// <summary>
	/// These hold references to the page and its bindable lists; they are filled while
	/// InitializeComponent builds the tabs.
	/// </summary>
	private StudentInfoPage StudentInfoPg;
	private StackLayout StudentAddressListView;
	private StackLayout ToSchoolListView;
	private StackLayout FromSchoolListView;
	private StackLayout StudentScansListView;

	/// <summary>
	/// Sets the page colors and tab bar, adds a help button bound to the view model's Help command,
	/// then adds the tabs. The order of the three Children.Add calls sets the indices that the
	/// constructors rely on.
	/// </summary>
	private void InitializeComponent()
	{
		StudentInfoPg = this;

		Title = Translations.StudentInformation;
		SetStaticResource(this, SelectedTabColorProperty, "BPYellow");
		SetStaticResource(this, UnselectedTabColorProperty, "BPBlue");
		SetValue(AndroidTabbedPage.ToolbarPlacementProperty, ToolbarPlacement.Bottom);
		BarBackgroundColor = Colors.White;
		BackgroundColor = Colors.White;

		var helpItem = new ToolbarItem
		{
			Text = Translations.Help,
			Order = ToolbarItemOrder.Primary,
			Priority = 1
		};
		SetStaticResource(helpItem, MenuItem.IconImageSourceProperty, "help");
		helpItem.SetBinding(MenuItem.CommandProperty, "Help");
		ToolbarItems.Add(helpItem);

		Children.Add(CreateStudentTab());
		Children.Add(CreateTransportationTab());
		Children.Add(CreateScansTab());
	}

	/// <summary>
	/// Builds a three-row grid: the name header, a divider, then a scroll area that fills the rest.
	/// The outer grid puts the content, busy overlay and bottom divider in one cell; later children
	/// draw on top, so the overlay covers the content while it is visible.
	/// </summary>
	private ContentPage CreateStudentTab()
	{
		var studentNameLabel = CreateHeaderLabel();
		studentNameLabel.Margin = new Thickness(0, 10, 0, 5);
		studentNameLabel.SetBinding(Label.TextProperty, "StudentInfo.StudentName");
		Grid.SetRow(studentNameLabel, 0);

		var divider = new BoxView
		{
			HeightRequest = 1,
			Margin = new Thickness(20, 10)
		};
		SetStaticResource(divider, VisualElement.BackgroundColorProperty, "BPBlue");
		Grid.SetRow(divider, 1);

		StudentAddressListView = new StackLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Colors.Transparent,
			Spacing = 10
		};
		// Each entry of the view model's StudentAddressList becomes one row built by
		// CreateStudentAddressItem.
		StudentAddressListView.SetBinding(BindableLayout.ItemsSourceProperty, "StudentAddressList");
		BindableLayout.SetItemTemplate(StudentAddressListView, new DataTemplate(CreateStudentAddressItem));

		var details = new StackLayout
		{
			Orientation = StackOrientation.Vertical,
			Spacing = 10,
			Children =
			{
				CreateInfoRow("school_alert", "StudentInfo.School"),
				CreateInfoRow("grade", "StudentInfo.DisplayGrade"),
				StudentAddressListView
			}
		};

		var scroll = new ScrollView { Content = details };
		// AbsoluteLayoutFlags.All makes the bounds proportional, so (0, 0, 1, 1) fills the whole
		// layout.
		AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);
		AbsoluteLayout.SetLayoutBounds(scroll, new Rect(0, 0, 1, 1));

		var body = new AbsoluteLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Colors.White,
			Children = { scroll }
		};
		Grid.SetRow(body, 2);

		var content = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			},
			Children = { studentNameLabel, divider, body }
		};

		var page = new ContentPage
		{
			Title = Translations.Student,
			Content = new Grid
			{
				Children = { content, CreateBusyOverlay(), CreateBottomDivider() }
			}
		};
		SetStaticResource(page, Page.IconImageSourceProperty, "tab_students");
		return page;
	}

	/// <summary>
	/// Stacks the no-transportation message and the to-school and from-school sections, each shown
	/// by its own view model flag. The separator between them appears only when
	/// HasBothTransportation is true.
	/// </summary>
	private ContentPage CreateTransportationTab()
	{
		var noTransportationLabel = CreateHeaderLabel();
		noTransportationLabel.Text = Translations.NoTransportationAssigned;
		noTransportationLabel.LineBreakMode = LineBreakMode.WordWrap;
		noTransportationLabel.SetBinding(VisualElement.IsVisibleProperty, "HasNoTransportation");

		var toSchoolLabel = CreateHeaderLabel();
		toSchoolLabel.Text = Translations.TransportationToSchool;
		toSchoolLabel.Padding = new Thickness(0, 10);
		toSchoolLabel.LineBreakMode = LineBreakMode.WordWrap;
		toSchoolLabel.SetBinding(VisualElement.IsVisibleProperty, "HasToSchool");

		ToSchoolListView = CreateStopList("HasToSchool", "ToSchoolList", CreateStudentStopView);

		var separator = new BoxView
		{
			HeightRequest = 1,
			Margin = new Thickness(20, 10, 20, 0)
		};
		separator.SetBinding(VisualElement.IsVisibleProperty, "HasBothTransportation");
		SetStaticResource(separator, VisualElement.BackgroundColorProperty, "BPBlue");

		var fromSchoolLabel = CreateHeaderLabel();
		fromSchoolLabel.Text = Translations.TransportationFromSchool;
		fromSchoolLabel.Padding = new Thickness(0, 10);
		fromSchoolLabel.LineBreakMode = LineBreakMode.WordWrap;
		fromSchoolLabel.SetBinding(VisualElement.IsVisibleProperty, "HasFromSchool");

		FromSchoolListView = CreateStopList("HasFromSchool", "FromSchoolList", CreateStudentStopView);

		var stops = new StackLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			Padding = new Thickness(0),
			Children =
			{
				noTransportationLabel,
				toSchoolLabel,
				ToSchoolListView,
				separator,
				fromSchoolLabel,
				FromSchoolListView
			}
		};

		var scroll = new ScrollView { Content = stops };
		AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);
		AbsoluteLayout.SetLayoutBounds(scroll, new Rect(0, 0, 1, 1));

		// A half-transparent black sheet. InputTransparent false makes it take touches, so the
		// stop lists beneath cannot be tapped while IsBusy is true.
		var busyShade = new BoxView
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Colors.Black,
			Opacity = 0.5,
			InputTransparent = false
		};
		AbsoluteLayout.SetLayoutFlags(busyShade, AbsoluteLayoutFlags.All);
		AbsoluteLayout.SetLayoutBounds(busyShade, new Rect(0, 0, 1, 1));
		busyShade.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

		var busyIndicator = CreateBusyIndicator();
		busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

		var divider = CreateBottomDivider();
		AbsoluteLayout.SetLayoutFlags(divider, AbsoluteLayoutFlags.All);
		AbsoluteLayout.SetLayoutBounds(divider, new Rect(0, 0, 1, 1));

		var page = new ContentPage
		{
			Title = Translations.Transportation,
			Content = new AbsoluteLayout
			{
				BackgroundColor = Colors.White,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { scroll, busyShade, busyIndicator, divider }
			}
		};
		SetStaticResource(page, Page.IconImageSourceProperty, "tab_transportation");
		return page;
	}

	/// <summary>
	/// Uses the same layout as the student tab, with the list bound to StudentScanList and rows
	/// built by CreateStudentScanTemplate.
	/// </summary>
	private ContentPage CreateScansTab()
	{
		var scansLabel = CreateHeaderLabel();
		scansLabel.Text = Translations.StudentScans;
		scansLabel.Margin = new Thickness(0, 10, 0, 5);
		Grid.SetRow(scansLabel, 0);

		var divider = new BoxView
		{
			HeightRequest = 1,
			Margin = new Thickness(20, 5)
		};
		SetStaticResource(divider, VisualElement.BackgroundColorProperty, "BPBlue");
		Grid.SetRow(divider, 1);

		StudentScansListView = new StackLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Colors.Transparent
		};
		StudentScansListView.SetBinding(BindableLayout.ItemsSourceProperty, "StudentScanList");
		BindableLayout.SetItemTemplate(StudentScansListView, CreateStudentScanTemplate());

		var scroll = new ScrollView { Content = StudentScansListView };
		AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);
		AbsoluteLayout.SetLayoutBounds(scroll, new Rect(0, 0, 1, 1));

		var body = new AbsoluteLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Colors.White,
			Children = { scroll }
		};
		Grid.SetRow(body, 2);

		var content = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			},
			Children = { scansLabel, divider, body }
		};

		var page = new ContentPage
		{
			Title = Translations.Scans,
			Content = new Grid
			{
				Children = { content, CreateBusyOverlay(), CreateBottomDivider() }
			}
		};
		SetStaticResource(page, Page.IconImageSourceProperty, "scancard");
		return page;
	}

	/// <summary>
	/// Places an icon and wrapped text side by side. The icon key is read from the application
	/// resources, and the text comes from textPath on the current binding context.
	/// </summary>
	private static StackLayout CreateInfoRow(string iconKey, string textPath)
	{
		var icon = new Image
		{
			Aspect = Aspect.AspectFit,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(10, 2, 5, 2)
		};
		SetStaticResource(icon, Image.SourceProperty, iconKey);

		var text = new Label
		{
			TextColor = Colors.Black,
			FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
			HorizontalOptions = LayoutOptions.Start,
			HorizontalTextAlignment = TextAlignment.Start,
			LineBreakMode = LineBreakMode.WordWrap,
			VerticalOptions = LayoutOptions.Center
		};
		text.SetBinding(Label.TextProperty, textPath);

		return new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			Spacing = 10,
			Children = { icon, text }
		};
	}

	/// <summary>
	/// DataTemplate calls loadTemplate for every item, so each row gets its own view tree.
	/// Visibility and items are bound to two separate view model paths.
	/// </summary>
	private static StackLayout CreateStopList(string visiblePath, string itemsPath, Func<object> loadTemplate)
	{
		var list = new StackLayout
		{
			Spacing = 5,
			Margin = new Thickness(10, 0)
		};
		list.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
		list.SetBinding(BindableLayout.ItemsSourceProperty, itemsPath);
		BindableLayout.SetItemTemplate(list, new DataTemplate(loadTemplate));
		return list;
	}

	private static Label CreateHeaderLabel()
	{
		var label = new Label
		{
			HorizontalTextAlignment = TextAlignment.Center,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
			FontAttributes = FontAttributes.Bold
		};
		SetStaticResource(label, Label.TextColorProperty, "BPBlue");
		return label;
	}

	private static ActivityIndicator CreateBusyIndicator()
	{
		var indicator = new ActivityIndicator
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center,
			IsRunning = true,
			Color = Color.FromRgb(255, 193, 7)
		};
		AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.PositionProportional);
		// PositionProportional with (0.5, 0.5) centers the indicator; a width and height of -1 let
		// it size itself.
		AbsoluteLayout.SetLayoutBounds(indicator, new Rect(0.5, 0.5, -1, -1));
		return indicator;
	}

	private static Grid CreateBusyOverlay()
	{
		var overlay = new Grid
		{
			BackgroundColor = Colors.Black,
			Opacity = 0.6,
			Children = { CreateBusyIndicator() }
		};
		overlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
		// The tap recognizer has no handler, so taps that reach the overlay do nothing.
		overlay.GestureRecognizers.Add(new TapGestureRecognizer());
		return overlay;
	}

	private static BoxView CreateBottomDivider()
	{
		// End alignment puts the 1-unit line at the bottom of the cell it shares with the tab
		// content.
		var divider = new BoxView
		{
			HeightRequest = 1,
			VerticalOptions = LayoutOptions.End
		};
		SetStaticResource(divider, VisualElement.BackgroundColorProperty, "Gray500");
		return divider;
	}

	/// <summary>
	/// Reads only Application.Current.Resources, not the page's. A missing key or a missing
	/// application leaves the property at its default without an error, unlike FindStaticResource.
	/// </summary>
	private static void SetStaticResource(BindableObject target, BindableProperty property, string key)
	{
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
		{
			target.SetValue(property, value);
		}
	}
}

/*
 * Hosts the map page: the constructor creates a MapPageViewModel, makes it the binding context and
 * hands it the page's StudentPicker control. Page appearing and disappearing events are forwarded
 * to the view model. Tapping the picker always opens its selection window.
 */
using Chipmunk.Controls;
using Chipmunk.Models;
using Chipmunk.Utilities;
using Chipmunk.ViewModels;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;
using TextAlignment = Microsoft.Maui.TextAlignment;
using Font = Microsoft.Maui.Font;

namespace Chipmunk.Views;

public partial class MapPage : ContentPage
{

	MapPageViewModel viewModel;



	public MapPage()
	{
		Ralriren.Apps.Shared.Logging.Logger.EnterPageLog();

		InitializeComponent();
		// The same view model instance serves as binding context and as the target of the
		// lifecycle calls below.
		this.BindingContext = this.viewModel = new MapPageViewModel();
		// Must follow InitializeComponent, since StudentPicker is only assigned by it.
		this.viewModel.studentPicker = this.StudentPicker;

	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();
		await viewModel.OnAppearing();
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		this.viewModel.OnDisappearing();
	}

	private void StudentPickerTapped(object sender, EventArgs e)
	{
		if (StudentPicker.IsFocused) //need to ensure the selection window of the Picker appears even if the field is already highlighted.
		{
			// Dropping focus first makes the next Focus call a fresh focus change.
			StudentPicker.Unfocus();
		}
		StudentPicker.Focus();
	}
}

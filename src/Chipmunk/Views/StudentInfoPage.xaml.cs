using Chipmunk.ViewModels;
using Ralriren.Apps.Shared.Logging;
using System;

namespace Chipmunk.Views;

public partial class StudentInfoPage : TabbedPage
{
    private StudentInfoPageViewModel studentInfoPageViewModel;

    public StudentInfoPage()
    {
        Logger.EnterPageLog("");
        InitializeComponent();
        // Guid.Empty means no student is chosen.
        studentInfoPageViewModel = new StudentInfoPageViewModel(Guid.Empty);
        BindingContext = studentInfoPageViewModel;

        if (!Models.XamSettings.ShowStudentScans)
        {
            // Index 2 assumes the scans tab is the third tab declared in XAML; reordering tabs
            // would remove the wrong one.
            Children.RemoveAt(2);
        }
    }

    public StudentInfoPage(Guid studentGuid)
    {
        InitializeComponent();
        studentInfoPageViewModel = new StudentInfoPageViewModel(studentGuid);
        BindingContext = studentInfoPageViewModel;
        if (!Models.XamSettings.ShowStudentScans)
        {
            Children.RemoveAt(2);
        }
    }
    protected override async void OnAppearing()
    {
    }
}

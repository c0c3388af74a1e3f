namespace Chipmunk.Controls;

internal class FormDatePicker : DatePicker, IDatePicker
{
    /// <summary>
    /// The explicit implementation only applies to calls made through IDatePicker. Setting Date on
    /// the class itself skips this workaround.
    /// </summary>
    DateTime? IDatePicker.Date
    {
        get { return base.Date; }
        set
        {
            // https://github.com/dotnet/maui/issues/12426

            if (value.Equals(base.Date))
            {
                // Make the new value different. Once assigned to the native control,
                // they can go back to being the same, and it will refresh the UI
                base.Date = value?.AddDays(-1);
            }
            base.Date = value;
            // Raised explicitly so Date bindings update on this interface path.
            OnPropertyChanged(nameof(Date));
        }
    }
}

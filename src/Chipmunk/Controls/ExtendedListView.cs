namespace Chipmunk.Controls
{
    /// <summary>
    /// The list view the chat page shows its messages in.
    /// </summary>
    public class ExtendedListView : ListView
    {
    }
}

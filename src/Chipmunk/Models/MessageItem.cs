namespace Chipmunk.Models;

/// <summary>
/// One heading and its text, as listed on the help page.
/// </summary>
public class MessageItem
{
    public string Header { get; set; }

    public string Message { get; set; }

    public MessageItem(string header, string message)
    {
        Header = header;
        Message = message;
    }
}

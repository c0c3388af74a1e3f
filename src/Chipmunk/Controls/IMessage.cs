namespace Chipmunk.Controls
{
    /// <summary>
    /// A short on-screen message (a toast), shown by the platform's implementation.
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}

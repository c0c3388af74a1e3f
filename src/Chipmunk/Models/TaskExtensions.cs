/*
 * Runs a task without the caller awaiting it, and passes any exception to the optional callback
 * instead of letting it escape.
 */
namespace Chipmunk.Models;

public static class TaskExtensions
{
    public static async void SafeFireAndForget(this Task task,
        bool returnToCallingContext,
        Action<Exception>? onException = null)
    {
        try
        {
            await task.ConfigureAwait(returnToCallingContext);
        }
        catch(Exception ex)
        {
            onException?.Invoke(ex);
        }
    }
}

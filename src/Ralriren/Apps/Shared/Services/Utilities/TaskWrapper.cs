namespace Ralriren.Apps.Shared.Services.Utilities;

/// <summary>
/// Starts a task on the thread pool at once, so that WaitForResult can block any thread, the UI
/// thread included, without deadlocking on it.
/// </summary>
public class TaskWrapper<T>
{
    private readonly Task<T> task;

    public TaskWrapper(Func<Task<T>> work)
    {
        task = Task.Run(work);
    }

    /// <summary>
    /// Blocks until the task ends and gives its result, or throws its exception.
    /// </summary>
    public T WaitForResult()
    {
        return task.GetAwaiter().GetResult();
    }
}

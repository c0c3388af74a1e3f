namespace Chipmunk.Models;

/// <summary>
/// Sent through WeakReferenceMessenger when the app resumes, so the main page restarts the ETA loop.
/// </summary>
public class ResumeETALoop
{
}

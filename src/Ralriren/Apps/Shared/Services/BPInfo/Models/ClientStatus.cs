namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The state of a client endpoint as the access code lookup reports it.
/// </summary>
public enum ClientStatus
{
    UnknownError
}

namespace Ralriren.Apps.Shared;

/// <summary>
/// Identity of the app and the address of its central API, as the shared services read them.
/// </summary>
public interface IAppInfo
{
    string ServiceName { get; }
    Guid ApplicationGuid { get; }
    string ClientEndpointAPI { get; }
    string RestPath { get; }
}

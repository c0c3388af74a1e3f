namespace Ralriren.Apps.Shared.Web;

/// <summary>
/// Exception for when a request fails due to being unauthorized.
/// </summary>
public class UnauthorizedRequestException : Exception
{
    public string Error { get; set; }

    /// <summary>
    /// With no detail given, Error is set to an empty string so it is never null.
    /// </summary>
    public UnauthorizedRequestException() : base("Unauthorized request.")
    {
        Error = "";
    }

    /// <summary>
    /// The exception message stays fixed; the detail passed in is kept only in Error.
    /// </summary>
    public UnauthorizedRequestException(string error) : base("Unauthorized request.")
    {
        this.Error = error;
    }
}

/// <summary>
/// Exception for when the designated URI returns a status code other than success.
/// </summary>
public class BadRequestException : Exception
{
    public string Error { get; set; }
    public string Response { get; set; }

    /// <summary>
    /// The error text appears both in the message and in Error. Response is not set by this
    /// constructor.
    /// </summary>
    public BadRequestException(string error) : base($"Bad Request: {error}")
    {
        this.Error = error;
    }
}

/// <summary>
/// Thrown when the response from the API is no valid JSON data.
/// </summary>
public class BadResponseException : Exception
{
    public string Response { get; set; }

    /// <summary>
    /// Keeps the raw response body for diagnosis and wraps the parse exception as InnerException.
    /// </summary>
    public BadResponseException(string response, Exception ex) : base($"BadResponse: {ex.Message}", ex)
    {
        this.Response = response;
    }
}

/// <summary>
/// Thrown when the http request times out and is probably due to an unavailable service.
/// </summary>
public class RequestTimeoutException(Exception ex) :
    Exception("The request timed out. The service may be unavailable.", ex);

/// <summary>
/// Thrown when the http request is cancelled.
/// </summary>
public class RequestCancelledException(Exception ex)
    : Exception("The request was cancelled.", ex);

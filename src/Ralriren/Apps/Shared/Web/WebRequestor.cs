/*
 * Sends GET, PUT, DELETE, POST and PATCH requests over HttpClient and turns the responses into
 * strings, typed objects or exceptions. Each string-returning method uses the caller's client or,
 * if none is given, a temporary one from CreateHttpClient that its finally block disposes. It then
 * invokes the optional delegate on the client, sends the request and hands the response to
 * ProcessResponse. ProcessResponse returns the body on 2xx or 304 and otherwise throws an
 * exception that carries a context dictionary. The generic overloads call the string versions and
 * deserialize with Newtonsoft.Json, wrapping parse failures in BadResponseException along with the
 * raw body.
 */
using Microsoft.Maui.Networking;
using System.Net;
using Newtonsoft.Json;
using Ralriren.Apps.Shared.Logging;

namespace Ralriren.Apps.Shared.Web
{
    public static class WebRequestor
    {
        /// <summary>
        /// Only the deserialization step is inside the try, so HTTP errors, timeouts and
        /// cancellations from the string GetAsync pass through unchanged. A parse failure is logged
        /// with the URI before it is wrapped.
        /// </summary>
        public static async Task<T> GetAsync<T>(
            HttpClient appClient,
            string uri,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null
            )
        {
            string stringResponse = await GetAsync(appClient, uri, cancellationToken, requestDelegate);

            try
            {
                return JsonConvert.DeserializeObject<T>(stringResponse)!;
            }
            catch (Exception e)
            {
                Logger.Error("Bad Response " + uri, e);

                throw new BadResponseException(stringResponse, e);
            }
        }

        private static void DebugLogRequest(string method, string uri)
        {
        }

        /// <summary>
        /// appClient may be null, in which case a client is created for this call only. The URI is
        /// passed as error context, so failure reports show which resource was requested.
        /// </summary>
        public static async Task<string> GetAsync(
            HttpClient? appClient,
            string uri,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null
            )
        {
            HttpClient? disposableClient = null;
            try
            {
                if (appClient == null)
                {
                    disposableClient = CreateHttpClient();
                }

                // Exactly one of the two is non-null at this point, so the null-forgiving operator
                // holds.
                HttpClient client = (appClient ?? disposableClient)!;

                // The delegate receives the whole client rather than the request, so anything it
                // changes stays on a shared appClient for later calls.
                requestDelegate?.Invoke(client);

                DebugLogRequest("GET", uri);

                // The response is disposed only after ProcessResponse has read the body, because
                // the string is returned from inside the using block.
                using (var response = await client.GetAsync(uri, cancellationToken))
                {
                    return await ProcessResponse(response, new Dictionary<string, object> { ["request"] = uri });
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                // HttpClient reports a timeout as TaskCanceledException while the caller's token
                // is still uncancelled, so that case becomes RequestTimeoutException. This
                // filtered clause must stay ahead of the OperationCanceledException clause, which
                // would otherwise catch it because TaskCanceledException derives from
                // OperationCanceledException.
                throw new RequestTimeoutException(ex);
            }
            catch (OperationCanceledException ex)
            {
                // Any remaining cancellation, including one triggered by the caller's token,
                // becomes RequestCancelledException.
                throw new RequestCancelledException(ex);
            }
            finally
            {
                // Disposes only a client created here; a caller's appClient is left open.
                disposableClient?.Dispose();
            }
        }

        /// <summary>
        /// Sends data as UTF-8 JSON with a JSON Accept header. ProcessResponse still checks the
        /// response status, but the body is discarded.
        /// </summary>
        public static async Task PutAsync(
            HttpClient? appClient,
            string uri,
            CancellationToken cancellationToken,
            string data,
            Action<HttpClient>? requestDelegate = null
            )
        {
            HttpClient? disposableClient = null;
            try
            {
                if (appClient == null)
                {
                    disposableClient = CreateHttpClient();
                }

                HttpClient client = (appClient ?? disposableClient)!;

                using (var request = new HttpRequestMessage(HttpMethod.Put, uri))
                {
                    // ByteArrayContent sets no content type of its own, which is why the JSON
                    // media type is set by hand on the next statement.
                    request.Content = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(data));
                    request.Content.Headers.ContentType =
                        new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    request.Headers.Accept.Add(
                        new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    requestDelegate?.Invoke(client);

                    DebugLogRequest("PUT", uri);

                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        await ProcessResponse(response);
                        return;
                    }
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new RequestTimeoutException(ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new RequestCancelledException(ex);
            }
            finally
            {
                disposableClient?.Dispose();
            }
        }

        /// <summary>
        /// No error context is passed to ProcessResponse, so failure reports carry only the status,
        /// the reason phrase and the body.
        /// </summary>
        public static async Task DeleteAsync(
            HttpClient? appClient,
            string uri,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null
            )
        {
            HttpClient? disposableClient = null;
            try
            {
                if (appClient == null)
                {
                    disposableClient = CreateHttpClient();
                }

                HttpClient client = (appClient ?? disposableClient)!;
                requestDelegate?.Invoke(client);

                DebugLogRequest("DELETE", uri);

                using (var response = await client.DeleteAsync(uri, cancellationToken))
                {
                    await ProcessResponse(response);
                    return;
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new RequestTimeoutException(ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new RequestCancelledException(ex);
            }
            finally
            {
                disposableClient?.Dispose();
            }
        }

        /// <summary>
        /// Unlike GetAsync&lt;T&gt;, this overload wraps parse failures without logging them, and
        /// its result is nullable.
        /// </summary>
        public static async Task<T?> PostAsync<T>(
            HttpClient? appClient,
            string uri,
            Dictionary<string, string> data,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null,
            Dictionary<string, string>? headers = null
            )
        {
            string stringResponse = await PostAsync(appClient, uri, data, cancellationToken, requestDelegate, headers);

            try
            {
                return JsonConvert.DeserializeObject<T>(stringResponse);
            }
            catch (Exception e)
            {
                throw new BadResponseException(stringResponse, e);
            }
        }

        /// <summary>
        /// Posts data as form-urlencoded fields and adds any extra headers to this request only,
        /// whereas requestDelegate acts on the client.
        /// </summary>
        public static async Task<string> PostAsync(
            HttpClient? appClient,
            string uri,
            Dictionary<string, string> data,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null,
            Dictionary<string, string>? headers = null
            )
        {
            HttpClient? disposableClient = null;
            try
            {
                if (appClient == null)
                {
                    disposableClient = CreateHttpClient();
                }

                HttpClient client = (appClient ?? disposableClient)!;


                using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                {
                    // An empty dictionary sends a POST with no body at all rather than an empty
                    // form.
                    if (data.Count > 0)
                    {
                        request.Content = new FormUrlEncodedContent(data);
                    }

                    // The copy keeps the password out of the error context while the real value
                    // still goes into the form content. Only its length is recorded; for example,
                    // a 12-character password appears as passwordLength "12".
                    Dictionary<string, string> safeData = new Dictionary<string, string>(data);

                    if (safeData.ContainsKey("password"))
                    {
                        safeData.Remove("password");
                        safeData.Add("passwordLength", data["password"].Length.ToString());
                    }

                    var errorContext = new Dictionary<string, object> { ["request"] = uri, ["data"] = safeData };

                    if (headers != null)
                    {
                        // Only the header names go into the error context; their values, which may
                        // hold credentials, are kept out of reports as the password is.
                        errorContext.Add("headers", headers.Keys.ToList());

                        foreach (var (key, value) in headers)
                        {
                            // request.Headers.Add validates names and values and throws for
                            // content headers such as Content-Type, which belong on
                            // request.Content; that exception propagates to the caller.
                            request.Headers.Add(key, value);
                        }
                    }

                    requestDelegate?.Invoke(client);

                    DebugLogRequest("POST", uri);

                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        return await ProcessResponse(response, errorContext);
                    }
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new RequestTimeoutException(ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new RequestCancelledException(ex);
            }
            finally
            {
                disposableClient?.Dispose();
            }
        }

        public static async Task<T?> PostAsync<T>(
            HttpClient? appClient,
            string uri,
            string data,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null
            )
        {
            string stringResponse = await PostAsync(appClient, uri, data, cancellationToken, requestDelegate);

            try
            {
                return JsonConvert.DeserializeObject<T>(stringResponse);
            }
            catch (Exception e)
            {
                throw new BadResponseException(stringResponse, e);
            }
        }

        /// <summary>
        /// Uses the same JSON request shape as PutAsync, but returns the body and passes no error
        /// context to ProcessResponse.
        /// </summary>
        public static async Task<string> PostAsync(
            HttpClient? appClient,
            string uri,
            string data,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null
            )
        {
            HttpClient? disposableClient = null;
            try
            {
                if (appClient == null)
                {
                    disposableClient = CreateHttpClient();
                }

                HttpClient client = (appClient ?? disposableClient)!;

                using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                {
                    request.Content = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(data));
                    request.Content.Headers.ContentType =
                        new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    request.Headers.Accept.Add(
                        new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    requestDelegate?.Invoke(client);

                    DebugLogRequest("POST", uri);

                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        return await ProcessResponse(response);
                    }
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new RequestTimeoutException(ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new RequestCancelledException(ex);
            }
            finally
            {
                disposableClient?.Dispose();
            }
        }

        /// <summary>
        /// An empty or null body returns default(T) without parsing, so a successful PATCH with no
        /// content yields null or the type's default value.
        /// </summary>
        public static async Task<T?> PatchAsync<T>(
            HttpClient? appClient,
            string uri,
            string data,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null
            )
        {
            var stringResponse = await PatchAsync(appClient, uri, data, cancellationToken, requestDelegate);

            try
            {
                if (string.IsNullOrEmpty(stringResponse))
                {
                    return default(T);
                }

                return JsonConvert.DeserializeObject<T>(stringResponse);
            }
            catch (Exception e)
            {
                throw new BadResponseException(stringResponse, e);
            }
        }

        public static async Task<string> PatchAsync(
            HttpClient? appClient,
            string uri,
            string data,
            CancellationToken cancellationToken,
            Action<HttpClient>? requestDelegate = null
            )
        {
            HttpClient? disposableClient = null;
            try
            {
                if (appClient == null)
                {
                    disposableClient = CreateHttpClient();
                }

                HttpClient client = (appClient ?? disposableClient)!;

                using (var request = new HttpRequestMessage(HttpMethod.Patch, uri))
                {
                    request.Content = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(data));
                    request.Content.Headers.ContentType =
                        new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    request.Headers.Accept.Add(
                        new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    requestDelegate?.Invoke(client);

                    DebugLogRequest("PATCH", uri);

                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        // Non-2xx statuses are logged here with their number and name before
                        // ProcessResponse handles them. A 304 is therefore logged but still
                        // returned as a body.
                        if (!response.IsSuccessStatusCode)
                        {
                            Logger.Log("PatchAsyncError", ((int)response.StatusCode) + " " + response.StatusCode);
                        }
                        return await ProcessResponse(response);
                    }
                }
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new RequestTimeoutException(ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new RequestCancelledException(ex);
            }
            finally
            {
                disposableClient?.Dispose();
            }
        }

        /// <summary>
        /// The body is read before the status check, so it is available both as the result and as
        /// the exception message. On failure, StatusCode, ReasonPhrase and Response are added to
        /// the context with Dictionary.Add, which throws on duplicate keys; the contexts built in
        /// this class use only request, data and headers. For example, a 401 with body "denied"
        /// throws UnauthorizedRequestException("denied") with StatusCode "401" in its context.
        /// </summary>
        private static async Task<string> ProcessResponse(
            HttpResponseMessage response,
            Dictionary<string, object>? errorContext = null)
        {
            var stringResponse = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return stringResponse;
            }

            // Handle the error statuses

            var errorContextDict = errorContext ?? new Dictionary<string, object>();

            errorContextDict.Add("StatusCode", ((int)response.StatusCode).ToString());
            errorContextDict.Add("ReasonPhrase", response?.ReasonPhrase ?? "none");
            errorContextDict.Add("Response", stringResponse);

            switch (response!.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    var unauthorizedEx = new UnauthorizedRequestException(stringResponse);

                    unauthorizedEx.AddSentryContext("Unauthorized", errorContextDict);

                    throw unauthorizedEx;
                case HttpStatusCode.BadRequest:
                    var badRequestEx = new BadRequestException(stringResponse);
                    badRequestEx.AddSentryContext("BadRequest", errorContextDict);
                    throw badRequestEx;
                // 304 lies outside the 2xx success range, so it is passed through here like a
                // success, returning whatever body came with it.
                case HttpStatusCode.NotModified:
                    return stringResponse;
                case HttpStatusCode.InternalServerError:
                    var internalServerErrorEx = new Exception(stringResponse);
                    internalServerErrorEx.AddSentryContext("InternalServerError", errorContextDict);
                    throw internalServerErrorEx;
                default:
                    var defaultEx = new Exception(stringResponse);
                    // Statuses without their own case, such as 403 or 404, become a generic
                    // Exception whose context also holds DefaultException = true.
                    errorContextDict.Add("DefaultException", true);
                    defaultEx.AddSentryContext("Default", errorContextDict);
                    throw defaultEx;
            }
        }

        /// <summary>
        /// Builds a throwaway client that accepts gzip and deflate when the handler supports
        /// automatic decompression. Every call logs an error. Callers dispose the client in their
        /// finally blocks, and disposing the client also disposes this handler.
        /// </summary>
        [Obsolete]
        private static HttpClient CreateHttpClient()
        {
            Logger.Error("CreateHttpClient() BEING USED");

            var handler = new HttpClientHandler();
            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            return new HttpClient(handler);
        }

        private static string Logs = "";
    }
}

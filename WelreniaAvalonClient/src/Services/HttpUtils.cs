/*
 * Builds outgoing HTTP calls from request objects and runs them against an HttpClient.
 * ToQueryString flattens a request's readable non-null properties into an escaped query string.
 * Request uses that string together with a JSON body, and the verb in the request type's
 * ApiRouteAttribute decides which of the two is sent. Request runs on the thread pool, catches
 * every exception, reports it through AvalonRequestOptions and returns the default of TReturn
 * whenever no result is read. When server API logging is on in the message service, each call,
 * successful or not, produces one WebRequestLogItemModel with timing, request and response text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using log4net;
using Newtonsoft.Json;
using ServiceStack;

namespace Welrenia.Avalon.Client.Services
{
    public class AvalonRequestOptions
    {
        /// <summary>
        /// Receives any exception Request catches. Request does not rethrow, so apart from the
        /// request log this callback is the only way a caller learns why it got the default result.
        /// </summary>
        public Action<Exception> OutException;
    }

    public static class HttpUtil
    {
        /// <summary>
        /// Returns name=value pairs joined by "&amp;", with both name and value passed through
        /// Uri.EscapeDataString. The separator only joins the elements of simple collections. For
        /// example, an object with Name "a b" and Ids as a List&lt;int&gt; of 1, 2, 3 gives the
        /// pairs "Name=a%20b" and "Ids=1%2C2%2C3".
        /// </summary>
        public static string ToQueryString(this object request, string separator = ",")
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Get all properties on the object
            var properties = request.GetType().GetProperties()
                .Where(x => x.CanRead)
                .Where(x => x.GetValue(request, null) != null)
                .ToDictionary(x => x.Name, x => x.GetValue(request, null));

            // Get names for all IEnumerable properties (excl. string)
            var propertyNames = properties
                .Where(x => !(x.Value is string) && x.Value is System.Collections.IEnumerable)
                .Select(x => x.Key)
                .ToList();

            // Concat all IEnumerable properties into a comma separated string
            foreach (var key in propertyNames)
            {
                // The element type comes from the first generic argument, or from the array
                // element type for arrays, so List<int> and int[] both resolve to int.
                var valueType = properties[key].GetType();
                var valueElemType = valueType.IsGenericType
                                        ? valueType.GetGenericArguments()[0]
                                        : valueType.GetElementType();
                // Only collections of value types or strings are joined into one text value.
                // Anything else, such as a list of class instances, is left as it is and handled
                // in the final join below.
                if (valueElemType.IsValueType || valueElemType == typeof(string))
                {
                    var enumerable = properties[key] as System.Collections.IEnumerable;
                    // Each element is converted with its own ToString, so a List<int> of 1, 2, 3
                    // becomes "1,2,3" with the default separator.
                    properties[key] = string.Join(separator, enumerable.Cast<object>());
                }
            }

            // Concat all key-value pairs into a string separated by ampersand
            return string.Join("&", properties.Select(x => {
                var obj = x.Value;
                // Collections still unjoined are sent as JSON text, whatever their element type.
                if (!(x.Value is string) && x.Value is System.Collections.IEnumerable)
                {
                    obj = JsonConvert.SerializeObject(x.Value, ConfigManager.IgnoreSerializerErrorSettings);
                }
                // Escaping happens after joining, so the separator is escaped too; for example ","
                // turns into %2C.
                return Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(obj.ToString());
            }));
        }


        /// <summary>
        /// Sends request to the route named by its ApiRouteAttribute and deserializes the response
        /// body into TReturn. PUT, POST and PATCH send the request serialized as JSON to the bare
        /// route. GET and DELETE send no body and append the query string built by ToQueryString
        /// instead. The body is read whatever the status code, so an error response goes through
        /// the same deserialization as a success. A request type without the attribute sends
        /// nothing and returns default.
        /// </summary>
        public static async Task<TReturn> Request<TReturn>(this HttpClient client, IReturn<TReturn> request, AvalonRequestOptions options = null) where TReturn : IResponse
        {
            return await Task.Run(async () =>
            {
                //use request data to log requests
                WebRequestLogItemModel requestLog = null;
                // Read once per call, so every logging branch below can rely on requestLog being
                // non-null exactly when this flag is true.
                var doAPiRequestLogging = LoginService.Instance.MessageService.IsServerApiLoggingEnabled;

                if (doAPiRequestLogging)
                {
                    requestLog = new WebRequestLogItemModel();
                    requestLog.Timestamp = DateTimeOffset.UtcNow;
                }


                if (options == null)
                {
                    options = new AvalonRequestOptions();
                }

                try
                {
                    var routeAttribute = request.GetType().GetTypeInfo().GetCustomAttribute<ApiRouteAttribute>();
                    if (routeAttribute != null)
                    {
                        var route = routeAttribute.Template;
                        // HttpClient resolves a relative URI against BaseAddress, and a leading
                        // slash would make it replace the base address's path. Removing the slash
                        // keeps routes under that path.
                        route = route.TrimStart('/');
                        // A null client falls back to the login service's default client, and the
                        // relative route is resolved against that client's BaseAddress.
                        var activeClient = client ?? LoginService.Instance.GetDefaultClient();

                        var postType = routeAttribute?.RouteVerb;

                        // Both the query string and the JSON body are built up front. The switch
                        // below uses the query for GET and DELETE and the JSON data for PUT, POST
                        // and PATCH.
                        var App = $"{(request.ToQueryString())}";
                        var data = JsonConvert.SerializeObject(request);

                        HttpResponseMessage responseMessage = null;
                       
                        var query = $"{route}?{App}";

                        if (doAPiRequestLogging) {

                            requestLog.Verb = postType;
                            requestLog.BaseUri = $"{activeClient.BaseAddress}";
                            requestLog.Route = route ?? "";

                            var responseName = typeof(TReturn).Name;
                            // The log's Response text starts with the expected response type name
                            // and a newline. After the call, the body text or the exception
                            // message is appended to it.
                            requestLog.Response = $"{responseName}\n";

                            var requestName = request.GetType().Name;
                            requestLog.RequestType = requestName;
                            requestLog.ResponseType = responseName;

                            requestLog.Request = $"{requestName}\n" + JsonConvert.SerializeObject(request, Formatting.Indented);
                        }

                        if (postType != null)
                        {
                            switch (postType)
                            {
                                case ERouteVerb.PUT:
                                    // The content is disposed as soon as the awaited send
                                    // completes, because the using block ends right after it.
                                    using (var content = new StringContent(data))
                                    {
                                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                                        responseMessage = await activeClient.PutAsync(route, content);
                                    }
                                    break;
                                case ERouteVerb.DELETE:
                                    responseMessage = await activeClient.DeleteAsync(query);
                                    break;
                                case ERouteVerb.POST:
                                    using (var content = new StringContent(data))
                                    {
                                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                                        responseMessage = await activeClient.PostAsync(route, content);
                                    }
                                    break;
                                case ERouteVerb.PATCH:
                                    using (var content = new StringContent(data))
                                    {
                                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                                        responseMessage = await activeClient.PatchAsync(route, content);
                                    }
                                    break;
                                case ERouteVerb.GET:
                                    responseMessage = await activeClient.GetAsync(query);
                                    break;
                            }
                        }

                        var result = await responseMessage?.Content?.ReadAsAsync<TReturn>();

                        if (doAPiRequestLogging)
                        {
                            requestLog.StatusCode = responseMessage?.StatusCode;
                            // A deserialized result is logged as indented JSON. If the result is
                            // null, the raw body text is logged instead, so the entry still shows
                            // what the server sent.
                            if(result != null)
                                requestLog.Response += JsonConvert.SerializeObject(result, Formatting.Indented);
                            else requestLog.Response += await responseMessage?.Content?.ReadAsStringAsync();
                            // Falls back to 0 when the response or its length is missing.
                            requestLog.ResponseLength = (int)(responseMessage?.GetContentLength() ?? 0);
                        }

                        return result;
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    if (doAPiRequestLogging)
                    {
                        // The status code may be null here. The exception message takes the place
                        // of the body in the log and sets the logged length.
                        requestLog.StatusCode = httpEx.StatusCode;
                        requestLog.Response += httpEx.Message;
                        requestLog.ResponseLength = httpEx.Message.Length;
                    }
                    // The exception is handed to the caller's callback and then swallowed, so
                    // execution falls through to the final return of default.
                    options?.OutException?.Invoke(httpEx);
                }
                catch (Exception ex)
                {
                    if (doAPiRequestLogging)
                    {
                        requestLog.Response += ex.Message;
                        requestLog.ResponseLength = ex.Message.Length;
                    }
                    options?.OutException?.Invoke(ex);
                }
                finally
                { 
                    if(doAPiRequestLogging)
                    {
                        // The finally runs on success, on failure and on the no-attribute path
                        // alike. Each logged call therefore gets its elapsed time, measured from
                        // the Timestamp set at the start, and is handed to the message service
                        // exactly once.
                        requestLog.TotalRequestTime = DateTimeOffset.UtcNow - requestLog.Timestamp;
                        LoginService.Instance.MessageService.AddWebRequest(requestLog);
                    }
                            
                }

                // Reached when the request type has no ApiRouteAttribute, or after any caught
                // exception.
                return default;
            });
        }
    }
}

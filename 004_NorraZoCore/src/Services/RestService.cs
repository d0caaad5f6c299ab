/*
 * Sends JSON or multipart HTTP requests to an API whose base URL, logger and optional hooks a
 * subclass supplies, and wraps each reply in a BaseResponse. Every verb method creates its own
 * handler and HttpClient, builds the URL from GetPath and GetParametersStr, logs the request with
 * a truncated body and sends it. On a 401 it may call OnUnauthorized and resend once. The reply's
 * status, raw text and deserialized data or Error fill the result; transport errors fault the
 * returned task, while JSON errors yield a failed result instead.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NorraZo.Core;
using NorraZo.Core.Models;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Extensions;

namespace NorraZo.Core.Services
{
	public abstract class RestService : IRestService
	{
        /// <summary>
        /// Used only as the URI that cookies are registered for in GetCookieHandler; request URLs
        /// are built from API.
        /// </summary>
        protected abstract string baseUrl { get; }

        /// <summary>
        /// Base of every request URL; GetPath strips one trailing slash and appends the method
        /// name.
        /// </summary>
        protected abstract string API { get; }

        /// <summary>
        /// Request bodies longer than this are cut for logging only: a 500-character body logs as
        /// its first 400 characters followed by "..." and a newline, while the sent body is
        /// unchanged.
        /// </summary>
        protected virtual int MaxLengthOfRequestBodyInLog
        {
            get { return 400; }
        }

        /// <summary>
        /// Applies only to successful replies; error bodies are logged in full.
        /// </summary>
        protected virtual int MaxLengthOfResponseBodyInLog
        {
            get { return 200; }
        }

        protected abstract ILogger Logger { get; }

		public RestService () { }
		
		/// <summary>
		/// Cookies, when given, go into a fresh cookie handler, customHeaders become default
		/// headers of this call's client, and contentType picks JSON or multipart through GetBody.
		/// With reauthorize false, a 401 comes back as a normal failed result.
		/// </summary>
		public Task<IResponse<TData>> PostAsync<TData>(string method, Dictionary<string, string> parameters, object body, Cookie[] cookies, CancellationToken cancellationToken, bool reauthorize = true, ContentType contentType = ContentType.JSON, Dictionary<string, string> customHeaders = null) where TData : class
		{			
			// StartNew with an async lambda returns a task that ends at the lambda's first await,
			// not at its end, so callers receive the outcome only through this source.
			var tcs = new TaskCompletionSource<IResponse<TData>>();
		
			Task.Factory.StartNew(async () =>
			                {
				try
				{
					// A null or empty cookie array compares as false here and falls back to
					// GetNewClientHandler. Handler and client are disposed when the using block
					// ends, after the reply has been read.
					using (var handler = (cookies?.Length > 0) ? GetCookieHandler(cookies, baseUrl) : GetNewClientHandler())	
					using (var client = AddHeaders(new HttpClient(handler), method, "POST"))
					{
						HttpResponseMessage response;
						try
						{
		                    // Adding a header name the client rejects, such as a content header,
		                    // throws; the catch below turns that into a faulted task.
		                    if (customHeaders != null)
		                    {
		                        foreach (var keyValue in customHeaders)
		                        {
		                            client.DefaultRequestHeaders.Add(keyValue.Key, keyValue.Value);
		                        }
		                    }
                        
		                    var requestParameters = GetParametersStr(parameters);
							var requestBody = GetBody(body, contentType);
		                    // The body is read into a string only to log it; the same content
		                    // object is then sent.
		                    var requestBodyString = await requestBody.ReadAsStringAsync();
						    // For a null string the lifted comparison is false, so nothing is cut.
						    if (requestBodyString?.Length > MaxLengthOfRequestBodyInLog)
						        requestBodyString = requestBodyString.Remove(MaxLengthOfRequestBodyInLog) + "...\n";
						
							Logger.Info($"POST {GetPath(method)}{requestParameters}\nBody {requestBodyString}");
							// The URL is GetPath(method) plus the query string, so "users" with
							// {id: 5} gives API + "/users?id=5". It must form an absolute URI, or
							// the Uri constructor throws into the catch below.
							response = await client.PostAsync(new Uri(GetPath(method) + requestParameters), requestBody, cancellationToken);
							// Retries at most once, and only when OnUnauthorized returns true. A
							// second 401 is returned as a normal failed result. The retry builds the
							// content again, since a sent content may have been disposed.
							if (reauthorize && response.StatusCode == HttpStatusCode.Unauthorized)
							{
								if (await OnUnauthorized(client, method))
								{
									response = await client.PostAsync(new Uri(GetPath(method) + requestParameters), GetBody(body, contentType), cancellationToken);
								}
							}
						}
						catch (Exception ex)
						{
							tcs.SetException(ex);
							return;
						}
					
						// The body is read for every status, so failed replies still carry their
						// raw text in DataRaw. An exception while reading it reaches the outer
						// catch.
						var content = await response.Content.ReadAsStringAsync();
						var result = new BaseResponse<TData>();
						result.Code = response.StatusCode;
						result.IsSuccess = response.IsSuccessStatusCode;
						result.DataRaw = content;
					        
						try
						{
						    if (response.IsSuccessStatusCode)
						    {
						        var dataToLog = (!String.IsNullOrEmpty(content) && content.Length > MaxLengthOfResponseBodyInLog) ? content.Remove(MaxLengthOfResponseBodyInLog) + "...\n" : content;
						        Logger.Info($"Response {response.StatusCode}\nData {dataToLog}");
						        // Malformed JSON throws here and is handled by the catch below.
						        result.Data = JsonConvert.DeserializeObject<TData>(content);
						    }
						    else
						    {
						        Logger.Error($"Response {response.StatusCode}\nError {content}");
						        // A non-success body is read as the shared Error model, and the
						        // HTTP status then overwrites its Status. A body that deserializes
						        // to null leaves Error null and unset.
						        result.Error = JsonConvert.DeserializeObject<Error>(content);
						        if (result.Error != null)
						        {
						            result.Error.Status = (int)response.StatusCode;
						        }
						    }

						}
						catch (Exception ex)
						{
						    // A parsing failure never faults the task. The result keeps its Code
						    // and DataRaw, is marked failed even for a 2xx status, and carries a
						    // synthetic Error with the exception text.
						    Logger.Error($"Response {response.StatusCode}\nError reading response {ex.ToExtendedString()}");
						    result.IsSuccess = false;
						    result.Error = new Error() { ErrorType = "Json Exception", Message = ex.ToExtendedString() };
						}
					
						tcs.SetResult(result);
					}
				}
				catch (Exception ex)
				{
					tcs.SetException(ex);
				}
			});
			
			return tcs.Task;
		}
		
		/// <summary>
		/// The default returns false, so no retry happens. An override can refresh credentials, for
		/// example on the given client's headers, and return true to make the same client resend
		/// the request once. The second argument is the method name, not a full path.
		/// </summary>
		protected virtual Task<bool> OnUnauthorized(HttpClient client, string path)
		{
			return Task.FromResult(false);
		}
		
		/// <summary>
		/// Only ContentType.FormData builds multipart content, from either a string dictionary or a
		/// ready MultipartFormDataContent; any other body type with FormData throws
		/// NotImplementedException, which faults the caller's task. Every other content type
		/// serializes the body to JSON.
		/// </summary>
		private HttpContent GetBody(object body, ContentType contentType)
		{
			HttpContent result = null;
			
			if (contentType == ContentType.FormData)
			{
				var bodyDictionary = body as Dictionary<string, string>;
				if (bodyDictionary != null)
				{
					var formData = new MultipartFormDataContent();

					foreach (var item in bodyDictionary)
					{
						// Values containing '{' are sent as application/json parts and other
						// values as multipart/form-data; the statements below replace whatever
						// type the constructor set. A null value throws here.
						StringContent stringContent = item.Value.Contains("{") ?
							new StringContent(item.Value, Encoding.UTF8, "multipart/form-data") :
							new StringContent(item.Value);
						if (item.Value.Contains("{"))
						{
							stringContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
						}
						else {
							stringContent.Headers.ContentType = new MediaTypeHeaderValue("multipart/form-data");	
						}
						// Each entry becomes a part named by its key.
						formData.Add(stringContent, item.Key);
					}
					
					result = formData;
				}
				else 
				{
					var bodyContent = body as MultipartFormDataContent;
					
					if (bodyContent != null)
					{
						// A caller-built multipart body is used as is, so GetBody returns that
						// same instance each time it is called with it.
						result = bodyContent;
					}
					else 
					{
						throw new NotImplementedException("Unknown type of parameters");
					}
				}
			}
			else {
				// A null body serializes to the JSON text null.
				result = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
			}
			return result;
		}

		public Task<IResponse<TData>> GetAsync<TData>(string method, Dictionary<string, string> parameters, CancellationToken cancellationToken, bool reauthorize = true) where TData : class
		{
			// Forwards with no cookies and no custom headers.
			return this.GetAsync<TData>(method, parameters, null, cancellationToken, reauthorize);
		}

		public Task<IResponse<TData>> GetAsync<TData>(string method, CancellationToken cancellationToken, bool reauthorize = true) where TData : class
		{
			// Forwards with no query string, cookies or custom headers.
			return this.GetAsync<TData>(method, null, null, cancellationToken, reauthorize, null);
		}
		
		/// <summary>
		/// Same flow as PostAsync without the body: cookies, custom headers and the reauthorize
		/// flag work the same way, and the retry resends the identical GET.
		/// </summary>
		public Task<IResponse<TData>> GetAsync<TData>(string method, Dictionary<string, string> parameters, Cookie[] cookies, CancellationToken cancellationToken, bool reauthorize = true, Dictionary<string, string> customHeaders = null) where TData : class
		{			
			var tcs = new TaskCompletionSource<IResponse<TData>>();
		
			Task.Factory.StartNew(async () =>
			                {
			    	try
			        {
	                    using (var handler = (cookies?.Length > 0) ? GetCookieHandler(cookies, baseUrl) : GetNewClientHandler())		
	                    using (var client = AddHeaders(new HttpClient(handler), method, "GET"))
	                    {
	                        HttpResponseMessage response;
	                        try
	                        {
	                            if (customHeaders != null)
	                            {
	                                foreach (var keyValue in customHeaders)
	                                {
	                                    client.DefaultRequestHeaders.Add(keyValue.Key, keyValue.Value);
	                                }
	                            }

	                            var requestParameters = GetParametersStr(parameters);
							    // Only the URL is logged, since a GET carries no body.
							    Logger.Info($"GET {GetPath(method)}{requestParameters}");
	                            response = await client.GetAsync(new Uri(GetPath(method) + requestParameters), cancellationToken);
	                            // With reauthorize false, a 401 reply is returned as a normal
	                            // failed result.
	                            if (reauthorize && response.StatusCode == HttpStatusCode.Unauthorized)
	                            {
	                                if (await OnUnauthorized(client, method))
	                                {
	                                    response = await client.GetAsync(new Uri(GetPath(method) + requestParameters), cancellationToken);
	                                }
	                            }
	                        }
	                        catch (Exception ex)
	                        {
	                            tcs.SetException(ex);
	                            return;
	                        }

	                        var content = await response.Content.ReadAsStringAsync();
	                        var result = new BaseResponse<TData>();
	                        result.Code = response.StatusCode;
	                        result.IsSuccess = response.IsSuccessStatusCode;
	                        result.DataRaw = content;

	                        try
	                        {
	                            if (response.IsSuccessStatusCode)
	                            {
	                                var dataToLog = (!String.IsNullOrEmpty(content) && content.Length > MaxLengthOfResponseBodyInLog) ? content.Remove(MaxLengthOfResponseBodyInLog) + "...\n" : content;
	                                Logger.Info($"Response {response.StatusCode}\nData {dataToLog}");
	                                result.Data = JsonConvert.DeserializeObject<TData>(content);
	                            }
	                            else
	                            {
	                                Logger.Error($"Response {response.StatusCode}\nError {content}");
	                                result.Error = JsonConvert.DeserializeObject<Error>(content);
	                                if (result.Error != null)
	                                {
	                                    result.Error.Status = (int)response.StatusCode;
	                                }
	                            }

	                        }
	                        catch (Exception ex)
	                        {
	                            Logger.Error($"Response {response.StatusCode}\nError reading response {ex.ToExtendedString()}");
	                            result.IsSuccess = false;
	                            result.Error = new Error() { ErrorType = "Json Exception", Message = ex.ToExtendedString() };
	                        }
							
	                        tcs.SetResult(result);
	                    }
	        	}
	        	catch(Exception ex)
	        		{
					tcs.SetException(ex);
				}
			});
			
			return tcs.Task;
		}
		/// <summary>
		/// Always sends a JSON body through a plain GetNewClientHandler, with no cookies or custom
		/// headers. There is no reauthorize flag, so OnUnauthorized is consulted on every 401, and
		/// the retry builds the body again with GetBody.
		/// </summary>
		public Task<IResponse<TData>> PutAsync<TData>(string method, Dictionary<string, string> parameters, object body, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<IResponse<TData>>();

            Task.Factory.StartNew(async () =>
            {
                try
                {
                    using (var handler = GetNewClientHandler())
                    using (var client = AddHeaders(new HttpClient(handler), method, "PUT"))
                    {
                        HttpResponseMessage response;
                        try
                        {
                            var requestParameters = GetParametersStr(parameters);
                            var requestBody = GetBody(body, ContentType.JSON);

                            var requestBodyString = await requestBody.ReadAsStringAsync();
                            if (requestBodyString?.Length > MaxLengthOfRequestBodyInLog)
                                requestBodyString = requestBodyString.Remove(MaxLengthOfRequestBodyInLog) + "...\n";

                            Logger.Info($"PUT {GetPath(method)}{requestParameters}\nBody {requestBodyString}");
                            response = await client.PutAsync(new Uri(GetPath(method) + requestParameters), requestBody, cancellationToken);
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                if (await OnUnauthorized(client, method))
                                {
                                    response = await client.PutAsync(new Uri(GetPath(method) + requestParameters), GetBody(body, ContentType.JSON), cancellationToken);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            tcs.SetException(ex);
                            return;
                        }

                        var content = await response.Content.ReadAsStringAsync();
                        var result = new BaseResponse<TData>();
                        result.Code = response.StatusCode;
                        result.IsSuccess = response.IsSuccessStatusCode;
                        result.DataRaw = content;

                        try
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                var dataToLog = (!String.IsNullOrEmpty(content) && content.Length > MaxLengthOfResponseBodyInLog) ? content.Remove(MaxLengthOfResponseBodyInLog) + "...\n" : content;
                                Logger.Info($"Response {response.StatusCode}\nData {dataToLog}");
                                result.Data = JsonConvert.DeserializeObject<TData>(content);
                            }
                            else
                            {
                                Logger.Error($"Response {response.StatusCode}\nError {content}");
                                result.Error = JsonConvert.DeserializeObject<Error>(content);
                                if (result.Error != null)
                                {
                                    result.Error.Status = (int)response.StatusCode;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Response {response.StatusCode}\nError reading response {ex.ToExtendedString()}");
                            result.IsSuccess = false;
                            result.Error = new Error() { ErrorType = "Json Exception", Message = ex.ToExtendedString() };
                        }

                        tcs.SetResult(result);
                    }
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        public Task<IResponse<TData>> DeleteAsync<TData>(string method, CancellationToken cancellationToken)
        {
            // Null parameters give an empty query string.
            return DeleteAsync<TData>(method, null, cancellationToken);
        }

        /// <summary>
        /// Follows PutAsync's flow without a body: a plain handler, no custom headers, and
        /// OnUnauthorized consulted on every 401.
        /// </summary>
        public Task<IResponse<TData>> DeleteAsync<TData>(string method, Dictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<IResponse<TData>>();

            Task.Factory.StartNew(async () =>
            {
                try
                {
                    using (var handler = GetNewClientHandler())
                    using (var client = AddHeaders(new HttpClient(handler), method, "DELETE"))
                    {
                        HttpResponseMessage response;
                        try
                        {
                            var requestParameters = GetParametersStr(parameters);
                            Logger.Info($"DELETE {GetPath(method)}{requestParameters}");
                            response = await client.DeleteAsync(new Uri(GetPath(method) + requestParameters), cancellationToken);
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                if (await OnUnauthorized(client, method))
                                {
                                    response = await client.DeleteAsync(new Uri(GetPath(method) + requestParameters), cancellationToken);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            tcs.SetException(ex);
                            return;
                        }

                        var content = await response.Content.ReadAsStringAsync();
                        var result = new BaseResponse<TData>();
                        result.Code = response.StatusCode;
                        result.IsSuccess = response.IsSuccessStatusCode;
                        result.DataRaw = content;

                        try
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                var dataToLog = (!String.IsNullOrEmpty(content) && content.Length > MaxLengthOfResponseBodyInLog) ? content.Remove(MaxLengthOfResponseBodyInLog) + "...\n" : content;
                                Logger.Info($"Response {response.StatusCode}\nData {dataToLog}");
                                result.Data = JsonConvert.DeserializeObject<TData>(content);
                            }
                            else
                            {
                                Logger.Error($"Response {response.StatusCode}\nError {content}");
                                result.Error = JsonConvert.DeserializeObject<Error>(content);
                                if (result.Error != null)
                                {
                                    result.Error.Status = (int)response.StatusCode;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Response {response.StatusCode}\nError reading response {ex.ToExtendedString()}");
                            result.IsSuccess = false;
                            result.Error = new Error() { ErrorType = "Json Exception", Message = ex.ToExtendedString() };
                        }

                        tcs.SetResult(result);
                    }
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Builds "?key=value&amp;..." from the dictionary in its enumeration order, inserting keys
        /// and values as given: {a: 1, b: 2} gives "?a=1&amp;b=2". Null or empty input gives an
        /// empty string, so the URL gets no '?'.
        /// </summary>
        string GetParametersStr(Dictionary<string, string> parameters)
        {
            string parametersStr = "";
            if (parameters != null)
            {
                if (parameters.Count > 0)
                {
                    parametersStr += "?";
                }

                foreach (var p in parameters)
                {
                    parametersStr += p.Key + "=" + p.Value + "&";
                }

                // Each pair appends a trailing '&', and the last one is removed here.
                if (parametersStr.EndsWith("&"))
                {
                    parametersStr = parametersStr.Remove(parametersStr.Length - 1);
                }
            }
            return parametersStr;
        }
		
		/// <summary>
		/// Registers every cookie for the baseUrl URI, so the handler sends them with requests to
		/// that host; an invalid URI or cookie throws, which faults the request's task. This method
		/// is not virtual, so cookie requests never go through a GetNewClientHandler override.
		/// </summary>
		protected HttpClientHandler GetCookieHandler(Cookie[] cookies, string baseUrl)
		{
			var cookieContainer = new CookieContainer();
			foreach(var cookie in cookies) {
				cookieContainer.Add(new Uri(baseUrl), cookie);
			}
			
			return new HttpClientHandler()
	    	{
	        	CookieContainer = cookieContainer
	    	};
		}
		
		/// <summary>
		/// Override point for the handler of every request sent without cookies.
		/// </summary>
		protected virtual HttpClientHandler GetNewClientHandler()
		{
			return new HttpClientHandler();
		}

		/// <summary>
		/// Called once per request with the method name and the verb string ("GET", "POST", "PUT",
		/// "DELETE" or "PATCH"). The returned client is the one used and disposed, so an override
		/// may add headers or return another client; the default returns it unchanged.
		/// </summary>
		public virtual HttpClient AddHeaders(HttpClient httpClient, string path, string method)
		{
			return httpClient;
		}

        /// <summary>
        /// Drives HttpClient through SendAsync with a hand-built PATCH message; otherwise it
        /// matches PutAsync, including the OnUnauthorized check on every 401.
        /// </summary>
        public Task<IResponse<TData>> PatchAsync<TData>(string method, Dictionary<string, string> parameters, object body, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<IResponse<TData>>();

            Task.Factory.StartNew(async () =>
            {
                try
                {
                    using (var handler = GetNewClientHandler())
                    using (var client = AddHeaders(new HttpClient(handler), method, "PATCH"))
                    {
                        HttpResponseMessage response;
                        try
                        {
                            var requestParameters = GetParametersStr(parameters);
                            var requestBody = GetBody(body, ContentType.JSON);

                            var requestBodyString = await requestBody.ReadAsStringAsync();
                            if (requestBodyString?.Length > MaxLengthOfRequestBodyInLog)
                                requestBodyString = requestBodyString.Remove(MaxLengthOfRequestBodyInLog) + "...\n";

                            Logger.Info($"PATCH {GetPath(method)}{requestParameters}\nBody {requestBodyString}");

                            var restRequest = new HttpRequestMessage(new HttpMethod("PATCH"), GetPath(method) + requestParameters);
                            restRequest.Content = requestBody;
                            response = await client.SendAsync(restRequest, cancellationToken);
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                if (await OnUnauthorized(client, method))
                                {
                                    // An HttpRequestMessage can be sent only once, so the retry builds
                                    // a new message, with new content.
                                    restRequest = new HttpRequestMessage(new HttpMethod("PATCH"), GetPath(method) + requestParameters);
                                    restRequest.Content = GetBody(body, ContentType.JSON);
                                    response = await client.SendAsync(restRequest, cancellationToken);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            tcs.SetException(ex);
                            return;
                        }

                        var content = await response.Content.ReadAsStringAsync();
                        var result = new BaseResponse<TData>();
                        result.Code = response.StatusCode;
                        result.IsSuccess = response.IsSuccessStatusCode;
                        result.DataRaw = content;

                        try
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                var dataToLog = (!String.IsNullOrEmpty(content) && content.Length > MaxLengthOfResponseBodyInLog) ? content.Remove(MaxLengthOfResponseBodyInLog) + "...\n" : content;
                                Logger.Info($"Response {response.StatusCode}\nData {dataToLog}");
                                result.Data = JsonConvert.DeserializeObject<TData>(content);
                            }
                            else
                            {
                                Logger.Error($"Response {response.StatusCode}\nError {content}");
                                result.Error = JsonConvert.DeserializeObject<Error>(content);
                                if (result.Error != null)
                                {
                                    result.Error.Status = (int)response.StatusCode;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Response {response.StatusCode}\nError reading response {ex.ToExtendedString()}");
                            result.IsSuccess = false;
                            result.Error = new Error() { ErrorType = "Json Exception", Message = ex.ToExtendedString() };
                        }

                        tcs.SetResult(result);
                    }
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Removes at most one trailing slash from API before adding '/' and the method: API "x/"
        /// with "users" gives "x/users". A method that starts with '/' keeps it, which gives a
        /// double slash.
        /// </summary>
        private string GetPath(string method)
        {
            string path = API;
            if (path.EndsWith("/"))
            {
                path = path.Remove(path.Length - 1);
            }
            return path + "/" + method;
        }
    }
}

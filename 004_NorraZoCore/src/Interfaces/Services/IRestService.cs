/*
 * Declares typed async HTTP calls for GET, POST, PUT, PATCH and DELETE. Each call takes a method
 * string, an optional parameter dictionary and a cancellation token, and returns an IResponse of
 * TData. GET and POST overloads also take a reauthorize flag that defaults to true, and some
 * accept cookies and custom headers. POST chooses JSON or form-data encoding through ContentType.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorraZo.Core.Models;

namespace NorraZo.Core.Interfaces.Services
{
    public enum ContentType
    {
        JSON,
        FormData
    }

    public interface IRestService
	{
		Task<IResponse<TData>>
			GetAsync<TData>(string method, Dictionary<string, string> parameters,
							CancellationToken cancellationToken, bool reauthorize = true) where TData : class;

		Task<IResponse<TData>> GetAsync<TData>(string method, 
							CancellationToken cancellationToken, bool reauthorize = true) where TData : class;

		Task<IResponse<TData>>
			GetAsync<TData>(string method, Dictionary<string, string> parameters, Cookie[] cookies,
							CancellationToken cancellationToken, bool reauthorize = true, Dictionary<string, string> customHeaders = null) where TData : class;

		Task<IResponse<TData>>
			PostAsync<TData>(string method, Dictionary<string, string> parameters, object body, Cookie[] cookies,
			                 CancellationToken cancellationToken, bool reauthorize = true, ContentType contentType = ContentType.JSON, Dictionary<string, string> customHeaders = null) where TData : class;

        /// <summary>
        /// PUT, PATCH and DELETE take no reauthorize flag, cookies or headers, and their TData has
        /// no class constraint.
        /// </summary>
        Task<IResponse<TData>> PutAsync<TData>
            (string method, Dictionary<string, string> parameters, object body, CancellationToken cancellationToken);

        Task<IResponse<TData>> PatchAsync<TData>
            (string method, Dictionary<string, string> parameters, object body, CancellationToken cancellationToken);

		Task<IResponse<TData>> DeleteAsync<TData>(string method, CancellationToken cancellationToken);

		Task<IResponse<TData>> DeleteAsync<TData>(string method, Dictionary<string, string> parameters, CancellationToken cancellationToken);
	}
}

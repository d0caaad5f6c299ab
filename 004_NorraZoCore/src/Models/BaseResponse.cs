/*
 * Carries a response's status code, success flag, typed Data, its raw text and an Error, all
 * freely settable.
 */
using System.Net;

namespace NorraZo.Core.Models
{
	public class BaseResponse<T> : IResponse<T>
	{
		public Error Error { get; set; }
		public HttpStatusCode Code { get; set; }
		public bool IsSuccess { get; set; }
		public T Data { get; set; }
		public string DataRaw { get; set; }
	}
}

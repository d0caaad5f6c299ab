/*
 * Response holding a success flag, HTTP status, Error, typed Data and a raw string.
 */
using System.Net;

namespace NorraZo.Core.Models
{
	public interface IResponse<DataType>
	{
		Error Error { get; set; }
		HttpStatusCode Code { get; set; }
		bool IsSuccess { get; set; }
		DataType Data { get; set; }
		string DataRaw { get; set; }
	}
}

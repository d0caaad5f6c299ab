using Newtonsoft.Json;

namespace NorraZo.Core.Models
{
	/// <summary>
	/// Error body of a failed request, as the server sends it ({timestamp, status, error, message, path}).
	/// </summary>
	public class Error
	{
		[JsonProperty("error")]
		public string ErrorType { get; set; }
		public string Message { get; set; }
		public string Path { get; set; }
		public int Status { get; set; }

		public override string ToString()
		{
			return $"{Status} {ErrorType}: {Message} {Path}".Trim();
		}
	}
}

/*
 * The parameterless constructor marks success; the string one stores the error and leaves
 * IsSuccess at false.
 */
namespace NorraZo.Core.Models.Results
{
    public class BaseResult
    {
        public BaseResult() => IsSuccess = true;

        public BaseResult(string error) => Error = error;

        public bool IsSuccess { get; set; }

        public string Error { get; set; }
    }
}

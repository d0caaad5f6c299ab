/*
 * Carries a typed Data payload alongside whatever BaseResult tracks.
 */
namespace NorraZo.Core.Models.Results
{
    public class DataResult<T> : BaseResult
    {
        public DataResult() : base() { }

        public DataResult(string error) : base(error) { }

        /// <summary>
        /// Implicitly calls the parameterless base constructor before setting Data.
        /// </summary>
        public DataResult(T data) => this.Data = data;

        public T Data { get; set; }
    }
}

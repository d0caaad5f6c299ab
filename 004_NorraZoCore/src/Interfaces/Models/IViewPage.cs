/*
 * View contract that exposes its core page through a settable Page property.
 */
namespace NorraZo.Core.Interfaces.Models
{
	public interface IViewPage
	{
        ICorePage Page { get; set; }
	}
}

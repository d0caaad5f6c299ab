namespace NorraZo.Core.Interfaces.Models
{
	/// <summary>
	/// A tab's start page entry for INavigationService.Init.
	/// </summary>
	public class MenuItem
	{
	}
}

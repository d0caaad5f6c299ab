/*
 * Page contract whose SetState takes a callback typed to the concrete page.
 */
using System;
namespace NorraZo.Core.Interfaces.Models
{
	public interface ICorePage
	{
		void SetState<TCorePage>(Action<TCorePage> setInitialStateAction) where TCorePage : ICorePage;
	}
}

/*
 * Registers core page and alert types against view types through type parameters, then resolves a
 * view for a core type with an optional state-setting Action. One overload hands back the core
 * page through an out parameter, and a non-generic overload resolves by Type.
 */
using System;
using NorraZo.Core.Interfaces.Models;

namespace NorraZo.Core.Interfaces.Services
{
	public interface IViewFactory
	{
		void RegisterPage<TCorePage, TViewPage>() where TCorePage : ICorePage where TViewPage : IViewPage;

		void RegisterAlert<TCoreAlert, TViewAlert>() where TCoreAlert : class, ICoreAlert where TViewAlert : IViewAlert<TCoreAlert>;

		IViewPage ResolvePage<TCorePage>(Action<TCorePage> setInitialStateAction = null) where TCorePage : class, ICorePage;

		IViewPage ResolvePage<TCorePage>(out TCorePage corePage, Action<TCorePage> setInitialStateAction = null) where TCorePage : class, ICorePage;

		IViewPage ResolvePage(Type corePage, Action<ICorePage> setInitialStateAction = null);

		IViewAlert<TCoreAlert> ResolveAlert<TCoreAlert>(Action<TCoreAlert> setInitialStateAction = null) where TCoreAlert : class, ICoreAlert;
	}
}

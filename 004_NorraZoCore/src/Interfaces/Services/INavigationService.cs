/*
 * Declares page and alert navigation, initialized with either one start page or a set of tab start
 * pages. Pages are pushed and popped by core page type, optionally after switching tabs, and
 * alerts are pushed and popped in typed or untyped form. Generic calls accept an Action on the
 * core page to set its state. The service reports the current and previous page types, tab mode,
 * single-page stack and whether a non-cancelable alert is shown.
 */
using System;
using System.Threading.Tasks;
using NorraZo.Core.Interfaces.Models;
using NorraZo.Core.Models;

namespace NorraZo.Core.Interfaces.Services
{
	public interface INavigationService
	{
		event EventHandler<int> TabChanged;

		Type CurrentPage { get; }
		Type PreviousPage { get; }
		
		bool IsTabsNavigationActive { get; }
		bool IsSinglePageInStack { get; }

		void Init(Type startPage);

		/// <summary>
		/// Async overload for tab mode, taking one MenuItem per tab start page.
		/// </summary>
		Task Init(params MenuItem[] tabsStartPages);

		bool IsNotCancelableAlertShown { get; }

		void PushPage<TCorePage>(bool isTopPage = false, Action<TCorePage> setInitialStateAction = null, bool isAnimated = true) where TCorePage : class, ICorePage;

		void SwitchTabAndPushPage<TCorePage>(int tabIndex, bool isTopPage = false, Action<TCorePage> setInitialStateAction = null, bool isAnimated = true) where TCorePage : class, ICorePage;

        Task SwitchTab(int tabIndex);

		void SwitchTab<TCorePage>(int tabIndex, Action<TCorePage> setInitialStateAction = null) where TCorePage : class, ICorePage;
		
		void PushAlert(IViewAlert alertView, bool isAnimated = true);

		void PushAlert<TCoreAlert>(IViewAlert<TCoreAlert> alertView, bool isAnimated = true) where TCoreAlert : class, ICoreAlert;

        Task PopPage(bool isAnimated = true);

		void PopPage<TCorePage>(Action<TCorePage> setPreviousPageStateAction = null, bool isAnimated = true) where TCorePage : class, ICorePage;

		void PopAlert(bool isAnimated = true);

		void PopAlert(IViewAlert alertView, bool isAnimated = true);

		void PopAlert<TCoreAlert>(IViewAlert<TCoreAlert> alertView, bool isAnimated = true) where TCoreAlert : class, ICoreAlert;
	}
}

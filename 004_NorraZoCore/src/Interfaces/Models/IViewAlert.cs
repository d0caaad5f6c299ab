/*
 * Declares the view side of an alert in two forms. The untyped form holds an ICoreAlert and hides
 * with a success flag. The generic form is typed to its core alert and adds Position, two Dismiss
 * overloads and Destroy.
 */
using System;

namespace NorraZo.Core.Interfaces.Models
{
	public interface IViewAlert
	{
		event EventHandler<bool> Dismissed;

		bool IsShown { get; }

		bool IsCancelable { get; set; }

		bool IsOutsideConsiderAsComplete { get; set; }

		void Hide(bool isSuccess);

		ICoreAlert CoreView { get; set; }

		void ShowAlert(bool isAnimated);
	}

	public interface IViewAlert<TCoreAlert> where TCoreAlert : class, ICoreAlert
	{
		event EventHandler<bool> Dismissed;

		bool IsShown { get; }

		bool IsCancelable { get; set; }

		bool IsOutsideConsiderAsComplete { get; set; }

		TCoreAlert CoreView { get; set; }

		void Dismiss(bool isSuccess);

        AlertPosition Position { get; set; }

		void Dismiss();

		void Destroy();

		void ShowAlert(bool isAnimated);
	}
}

/*
 * Gives list rows common click, long-press and touch handling. The holder registers itself for all
 * three events on its item view. Clicks pass through a 300 ms throttle before they reach the
 * listener with the row's position. Touch only toggles the pressed look and never consumes the
 * event.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Droid.Helpers;

namespace IxvaLia.Droid.Templates
{
	public class BaseViewHolder : RecyclerView.ViewHolder,
		View.IOnClickListener, View.IOnLongClickListener, View.IOnTouchListener
	{
		private IOnRecyclerItemListener clickListener;
		private long clickInterval = 300;
		/// <summary>
		/// Starts at construction time, so a click within 300 ms of the holder being created is
		/// dropped.
		/// </summary>
		private long lastClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

		public BaseViewHolder(View itemView, IOnRecyclerItemListener clickListener) : base(itemView)
		{
			itemView.SetOnClickListener(this);
			itemView.SetOnLongClickListener(this);
			itemView.SetOnTouchListener(this);
			this.clickListener = clickListener;
		}

		/// <summary>
		/// Reading this property changes state: when it allows a click it also records the time.
		/// Example: the last click was at 1000 ms. A click at 1200 gives 200 &lt; 300, so it is
		/// refused. A click at 1350 is allowed and stores 1350.
		/// </summary>
		public bool IsClickAllowed
		{
			get
			{
				if (((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - lastClickTime) < clickInterval)
				{
					return false;
				}
				else
				{
					lastClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
					return true;
				}
			}
		}

		public virtual void OnClick(View v)
		{
			if (IsClickAllowed)
			{
				clickListener?.OnRecyclerItemClick(Position);
			}
		}

		/// <summary>
		/// Returning true consumes the long press, so no click follows it.
		/// </summary>
		public virtual bool OnLongClick(View v)
		{
			return true;
		}

		/// <summary>
		/// Selected tracks the finger only as a visual state. Every branch returns false so that
		/// the view's own click and long-click handling still run.
		/// </summary>
		public virtual bool OnTouch(View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				v.Selected = true;
				return false;
			}
			else if (e.Action == MotionEventActions.Cancel)
			{
				v.Selected = false;
				return false;
			}
			else if (e.Action == MotionEventActions.Up)
			{
				// The view itself fires the click on touch up, unless a long press took it.
				v.Selected = false;
				return false;
			}

			return false;
		}
	}
}

/*
 * Snaps a HorizontalScrollView to whole pages when a touch ends, and reports the new 1-based page
 * through PageChanged. A VelocityTracker is obtained or cleared on Down, fed on Move, read on Up
 * and recycled on Cancel. A gesture must therefore start with Down before Move or Up reach the
 * tracker. The page field keeps the last snapped page across gestures.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace IxvaLia.Droid
{
	public class PageViewListener : Java.Lang.Object, View.IOnTouchListener
	{
		/// <summary>
		/// Created on the first Down and cleared for reuse on later ones; set back to null only on
		/// Cancel.
		/// </summary>
		private VelocityTracker mVelocityTracker;
		public event EventHandler<int> PageChanged;

		/// <summary>
		/// Last page reported, 1-based; compared with the snapped page on Up so PageChanged fires
		/// only on a change.
		/// </summary>
		int page = 1;

		public PageViewListener() { }

		public bool OnTouch(View v, MotionEvent e)
		{
			var pointerIndex = e.ActionIndex;
			// Secondary pointer actions such as PointerDown and PointerUp match no case below and
			// fall through to return false.
			var action = e.ActionMasked;
			var pointerId = e.GetPointerId(pointerIndex);
			var newpage = page;

			switch (action)
			{
				case MotionEventActions.Down:
					if (mVelocityTracker == null)
					{
						//Retrieve a new VelocityTracker object to watch the velocity of a motion.
						mVelocityTracker = VelocityTracker.Obtain();
					}
					else
					{
						//Reset the velocity tracker back to its initial state.
						mVelocityTracker.Clear();
					}
					//Add a user's movement to the tracker.
					mVelocityTracker.AddMovement(e);
					// Returning true claims the gesture so the later Move and Up events reach this
					// listener.
					return true;
				case MotionEventActions.Move:
					mVelocityTracker.AddMovement(e);
					// Breaking to return false leaves the scroll view's own handling to move the
					// content while the finger drags.
					break;

				case MotionEventActions.Up:
					var scrollView = v as HorizontalScrollView;
					var scrollX = scrollView.ScrollX;
					var numberOfViews = scrollView.ChildCount;
					var numberOfPages = 0;
					var pageWidth = 0;
					if (numberOfViews > 0)
					{
						// Pages are the children of the scroll view's last child, cast to
						// LinearLayout, and are taken to share its width equally.
						var parent = scrollView.GetChildAt(numberOfViews - 1);
						var parentWidth = parent.Width;
						numberOfPages = (parent as LinearLayout).ChildCount;
						// Integer division: a 1000-pixel row of 3 pages gives a pageWidth of 333.
						pageWidth = numberOfPages > 0 ? parentWidth / numberOfPages : 0;
					}
					//Compute the current velocity.
					mVelocityTracker.ComputeCurrentVelocity(1000);
					//get the Velocity for a specific pointer.
					var xVelocity = mVelocityTracker.GetXVelocity(pointerId);
					// ComputeCurrentVelocity(1000) gives pixels per second; a negative value means
					// the finger moved left, toward the next page.
					System.Console.WriteLine("$@Movement speed: " + xVelocity.ToString());
					System.Console.WriteLine("scrollview X position: " + scrollX.ToString());
					// With zero or one page nothing snaps and page stays unchanged.
					if (numberOfPages > 1)
					{
						switch (numberOfPages)
						{
							case 2:
								// A fling faster than 1000 px/s picks the target regardless of
								// position; a slower release snaps to whichever page its halfway
								// point puts it on.
								if (xVelocity < 0 && xVelocity < -1000)
								{
									scrollView.SmoothScrollTo(pageWidth, scrollView.ScrollY);
									newpage = 2;
									System.Console.WriteLine("$@Movement fast right");
								}
								else if (xVelocity > 0 && xVelocity > 1000)
								{
									scrollView.SmoothScrollTo(0, scrollView.ScrollY);
									newpage = 1;
									System.Console.WriteLine("$@Movement fast left");
								}
								else if (scrollX < pageWidth / 2)
								{
									scrollView.SmoothScrollTo(0, scrollView.ScrollY);
									newpage = 1;
									System.Console.WriteLine("$@Movement slow left");
								}
								else if (scrollX >= pageWidth / 2 && scrollX < pageWidth + (pageWidth / 2))
								{
									scrollView.SmoothScrollTo(pageWidth, scrollView.ScrollY);
									newpage = 2;
									System.Console.WriteLine("$@Movement slow right");
								}

								break;
							// Example with pageWidth 720: a slow release at scrollX 1000 is not
							// below 360 but is below 1080, so it snaps to 720, page 2; at 1100 it
							// snaps to 1440, page 3.
							case 3:
								if (xVelocity < 0 && xVelocity < -1000)
								{
									// A fast fling moves one page only from strictly inside a page
									// span; at exactly 0, at pageWidth, or at two pages or beyond,
									// nothing scrolls and the page stays.
									if (scrollX > 0 && scrollX < pageWidth)
									{
										scrollView.SmoothScrollTo(pageWidth, scrollView.ScrollY);
										newpage = 2;
										System.Console.WriteLine("$@Movement fast right from 1 to 2");
									}
									else if (scrollX > pageWidth && scrollX < (pageWidth * 2))
									{
										scrollView.SmoothScrollTo(pageWidth * 2, scrollView.ScrollY);
										newpage = 3;
										System.Console.WriteLine("$@Movement fast right from 2 to 3");
									}
								}
								else if (xVelocity > 0 && xVelocity > 1000)
								{
									if (scrollX > pageWidth && scrollX < (pageWidth * 2))
									{
										scrollView.SmoothScrollTo(pageWidth, scrollView.ScrollY);
										newpage = 2;
										System.Console.WriteLine("$@Movement fast left from 3 to 2");
									}
									else if (scrollX > 0 && scrollX < pageWidth)
									{
										scrollView.SmoothScrollTo(0, scrollView.ScrollY);
										newpage = 1;
										System.Console.WriteLine("$@Movement fast left from 2 to 1");
									}
								}
								else if (scrollX < pageWidth / 2)
								{
									scrollView.SmoothScrollTo(0, scrollView.ScrollY);
									newpage = 1;
									System.Console.WriteLine("$@Movement slow to 1");
								}
								else if (scrollX >= pageWidth / 2 && scrollX < pageWidth + (pageWidth / 2))
								{
									scrollView.SmoothScrollTo(pageWidth, scrollView.ScrollY);
									newpage = 2;
									System.Console.WriteLine("$@Movement slow to 2");
								}
								else
								{
									scrollView.SmoothScrollTo(pageWidth * 2, scrollView.ScrollY);
									newpage = 3;
									System.Console.WriteLine("$@Movement slow to 3");
								}
								break;
							// More than three pages are not snapped; newpage keeps the old value,
							// so no event fires.
							default:
								break;
						}

						if (newpage != page)
						{
							PageChanged?.Invoke(this, newpage);
						}
						page = newpage;
					}
					return true;
				// Up leaves the tracker allocated for reuse by the next Down; only Cancel recycles
				// it.
				case MotionEventActions.Cancel:
					try
					{
						//Return a VelocityTracker object back to be re-used by others.
						mVelocityTracker.Recycle();
						mVelocityTracker = null;
					}
					catch (System.Exception e1)
					{

						throw e1;
					}
					return true;
			}
			return false;

		}
		
	}
}

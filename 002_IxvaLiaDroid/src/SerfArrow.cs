/*
 * An ImageView that also implements GestureDetector.IOnGestureListener with every callback empty,
 * so a GestureDetector using it gets false from each boolean callback and no other effect.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace IxvaLia.Droid
{
	public class SerfArrow : ImageView, GestureDetector.IOnGestureListener
	{
		/// <summary>
		/// The four constructors pass straight to ImageView's, covering creation in code and
		/// inflation from layout XML with attributes and styles.
		/// </summary>
		public SerfArrow(Context context) : base(context) { }
		public SerfArrow(Context context, IAttributeSet attr) : base(context, attr) { }
		public SerfArrow(Context context, IAttributeSet attr, int defStyleAttr) : base(context, attr, defStyleAttr) { }
		public SerfArrow(Context context, IAttributeSet attr, int defStyleAttr, int defStyleRes) : base(context, attr, defStyleAttr, defStyleRes) { }

		public bool OnDown(MotionEvent e) { return false; }

		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }

		public void OnLongPress(MotionEvent e) { }

		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }

		public void OnShowPress(MotionEvent e) { }

		public bool OnSingleTapUp(MotionEvent e) { return false; }
	}
}

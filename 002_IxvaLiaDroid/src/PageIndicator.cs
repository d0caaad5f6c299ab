/*
 * Shows one small dot view per page, drawing the dot for the 1-based active page with the white
 * drawable and every other dot with the off drawable. Setting PageCount rebuilds all dots, while
 * setting ActivePage only restyles the existing children, so the dots must already exist when
 * ActivePage changes.
 */
using Android.Content;
using Android.Util;
using Android.Views.InputMethods;
using Android.Views;
using Android.Widget;


namespace IxvaLia.Droid
{
	public class PageIndicator : LinearLayout
    {
        int pageCount;
        /// <summary>
        /// Kept so SetIndicatorDots can create the ImageView children.
        /// </summary>
        Context context;
        int activePage;

        public int PageCount
        {
            get{ return pageCount;}
            set {
                pageCount = value;
                SetIndicatorDots();
                Invalidate();
                RequestLayout();
            }
        }
        public int ActivePage
        {
            get { return activePage; }
            set
            {
                activePage = value;
                // Walks the first PageCount children by index, so it relies on SetIndicatorDots
                // having already added that many views.
                SetActivePage();
                Invalidate();
                RequestLayout();
            }
        }
		public PageIndicator(Context context) : base(context)
		{
            // PageCount stays 0 here, so no dots appear until it is set.
            this.context = context;
        }

        // This constructor is used when instantiating via XML
        public PageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // PageCount is still 0 at this point, so the restyle loop does nothing.
            ActivePage = 1;
            this.context = context;
            var attribs = context.ObtainStyledAttributes(attrs, Resource.Styleable.PageIndicator, 0, 0);
            PageCount = attribs.GetInteger(Resource.Styleable.PageIndicator_pageCount, 0);
            // Defaults to 1, which highlights the first dot.
            ActivePage = attribs.GetInteger(Resource.Styleable.PageIndicator_activePage, 1);
            attribs.Recycle();
            SetIndicatorDots();
        }
        public PageIndicator(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.context = context;
        }

        public PageIndicator(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.context = context;
        }

        void SetIndicatorDots()
        {
            RemoveAllViews();
            // Sizes are in density-independent units; at density 2 each dot is 10 px square with 4
            // px margins.
            var d = (int)(5 * Resources.DisplayMetrics.Density);
            var m = (int)(2 * Resources.DisplayMetrics.Density);

            for (int i = 0; i < PageCount; i++)
            {
                ImageView iv = new ImageView(context);
                LinearLayout.LayoutParams lp = new LayoutParams(d, d) { TopMargin = m, BottomMargin = m, LeftMargin = m, RightMargin = m };

                iv.LayoutParameters = lp;
                // ActivePage is 1-based: with ActivePage 3 the dot at i = 2 is white, and a value
                // of 0 or above PageCount leaves every dot off.
                if (i + 1 == ActivePage)
                {
                    iv.SetBackgroundResource(Resource.Drawable.indicator_dot_white);
                }
                else
                    iv.SetBackgroundResource(Resource.Drawable.indicator_dot_off);

                AddView(iv);
            }
        }
        void SetActivePage()
        {
            for (int i = 0; i < PageCount; i++)
            {
                var child = GetChildAt(i);
                if (i + 1 == ActivePage)
                {
                    child.SetBackgroundResource(Resource.Drawable.indicator_dot_white);
                }
                else
                    child.SetBackgroundResource(Resource.Drawable.indicator_dot_off);
            }
        }
    }
}

/*
 * Raises OnOrientationChanged when the page's allocated width changes after the first layout. It
 * reports Vertical when width is less than height, and Horizontal otherwise.
 */
namespace LanroTra.CustomStyles
{
    using System;
    using Xamarin.Forms;

    public class CustomContentPage : ContentPage
    {
        /// <summary>
        /// The empty delegate lets Invoke run with no subscribers.
        /// </summary>
        public event EventHandler<PageOrientationEventArgs> OnOrientationChanged = delegate { };

        public CustomContentPage()
        {
            Init();
        }

        private void Init()
        {
            _width = this.Width;
            _height = this.Height;
        }

        double _width;
        double _height;

        protected override void OnSizeAllocated(double width, double height)
        {
            var oldWidth = _width;
            base.OnSizeAllocated(width, height);

            // Repeated allocations of the same size are ignored.
            if (_width.Equals(width) && _height.Equals(height)) return;

            _width = width;
            _height = height;

            // A stored width of -1, which Xamarin.Forms reports before layout, only records the
            // size.
            if (oldWidth.Equals(-1))
                return;

            if (!width.Equals(oldWidth))
                OnOrientationChanged.Invoke(this, new PageOrientationEventArgs(width < height ? PageOrientation.Vertical : PageOrientation.Horizontal));
        }
    }
}

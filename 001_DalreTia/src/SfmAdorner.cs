using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DalreTia
{
    /// <summary>
    /// Frames the adorned element, to show that new content has arrived in it.
    /// </summary>
    public class SfmAdorner : Adorner
    {
        public SfmAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Clicks pass through the frame to the element below.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, new Pen(Brushes.Orange, 2), new Rect(AdornedElement.RenderSize));
        }
    }
}

/*
 * Carousel item state: the wrapped counter and its position are fixed at creation, while image
 * scale and its animation flag raise change notifications for bindings.
 */
using selmeRex.Core.Models;
using selmeRex.Core.ViewModels;

namespace selmeRex.Maui.AppSource.Models
{
    public class CounterCarouselItemViewModel : BaseViewModel
    {
        private double imageScale = 1;
        private bool isImageScaleAnimated;
        public CounterModel Counter { get; init; }
        public int Position { get; init; }
        public bool IsImageScaleAnimated
        {
            get => isImageScaleAnimated; set
            {
                isImageScaleAnimated = value;
                OnPropertyChanged(nameof(IsImageScaleAnimated));
            }
        }
        /// <summary>
        /// Scale starts at 1, and every set notifies, even when the value is unchanged.
        /// </summary>
        public double ImageScale { get => imageScale; set { imageScale = value; OnPropertyChanged(nameof(ImageScale)); } }
    }
}

/*
 * Two WPF value converters turn a bound MediaItem into the Visibility of one of several sibling
 * elements, and the ConverterParameter says which element is asking. The first picks among news
 * layouts using the item's media type and its MediaVisiblity flag. The second compares the item's
 * NetworkStatus with the parameter. Both return Collapsed for null or non-MediaItem input, and
 * both convert one way only.
 */
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
    using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model;
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;
    using MediaItem = DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model.MediaItem;

    /// <summary>
    /// Maps a MediaItem to the visibility of one news view; the ConverterParameter names the view
    /// as a NewsMediaType member name, compared by value (an alias names the same view).
    /// </summary>
    public class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return Visibility.Collapsed;
            }
            if (value as MediaItem == null || ((MediaItem)value).MediaType == NewsMediaType.Neutral)
            {
                return Visibility.Collapsed;
            }

            var mediaItem = (MediaItem)value;
            // Enum.Parse is case-sensitive here and throws if the parameter names no member.
            var view = (NewsMediaType)Enum.Parse(typeof(NewsMediaType), parameter.ToString());
            // For ImageAndText items, the ImageAndText view follows MediaVisiblity, and the Text
            // view below gets the opposite. For example, Collapsed hides the ImageAndText view and
            // shows the Text view. Hidden is passed through as Hidden, while the Text view turns
            // Visible.
            if (mediaItem.MediaType == NewsMediaType.ImageAndText)
            {
                if (view == NewsMediaType.ImageAndText)
                {
                    return mediaItem.MediaVisiblity;
                }
            }

            if (mediaItem.MediaType == NewsMediaType.ImageAndText)
            {
                if (view == NewsMediaType.Text)
                {
                    return mediaItem.MediaVisiblity != Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            // Image items are shown through the ImageAndText view, so a view named Image stays
            // collapsed for them.
            if (mediaItem.MediaType == NewsMediaType.Image)
            {
                return view == NewsMediaType.ImageAndText ? Visibility.Visible : Visibility.Collapsed;
            }

            // Every remaining case, including ImageAndText items asked about any other view, shows
            // only when the view names the item's own type.
            return mediaItem.MediaType == view ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows the indicator whose parameter names the item's NetworkStatus value; anything else
    /// collapses.
    /// </summary>
    public class EnumToVisibilityNetworkConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return Visibility.Collapsed;
            }
            var mediaItem = value as MediaItem;
            if (mediaItem != null)
            {
                // An unknown parameter name makes Enum.Parse throw rather than collapse.
                return mediaItem.NetworkStatus == (NewtworkStatus)Enum.Parse(typeof(NewtworkStatus), parameter.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }
}

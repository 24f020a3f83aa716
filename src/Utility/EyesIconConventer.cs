/*
 * A WPF value converter that picks one of two packed image resources for a bound Job. The 11a
 * image is used when the job's thumbnail is a non-empty string; otherwise the 11b image is used,
 * including when the bound value is null.
 */
using System;
using System.Windows.Data;
using CaldeRia.ClassLib;
using System.Windows.Media.Imaging;

namespace CaldeRia.Utility
{
    public class EyesIconConventer : IValueConverter
    {
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string path = "pack://application:,,,/CaldeRia;component/Images/11b.png";
            bool hasThumbnail = false;
            if (value == null)
                hasThumbnail = false;
            else
            {
                // Any non-null value must be a Job; any other type throws InvalidCastException.
                CaldeRia.ClassLib.Job job = (CaldeRia.ClassLib.Job)value;
                if (job.thumbnail != null && job.thumbnail != "")
                {
                    hasThumbnail = true;
                }
            }
            if (hasThumbnail)
                path = "pack://application:,,,/CaldeRia;component/Images/11a.png";
            return new BitmapImage(new System.Uri(path, UriKind.RelativeOrAbsolute));
        }
        /// <summary>
        /// Works one way only. Calling this throws, so the binding must not write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

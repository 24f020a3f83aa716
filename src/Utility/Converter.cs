/*
 * Turns task, transfer and file objects into display text or image references for WPF data
 * bindings. ShowCurrStatusConverter reads a ClientTask's CurrStatus together with its zip, upload
 * and download job state, and builds localized text from LangHelper.GetLiteral keys. The upload
 * and download converters map a bare decimal fraction to text in the same way. The remaining
 * converters map a status code or item type to an image: TypeConverter and
 * ShowCurrRenderStatusConverter return pack path strings, and the others return a new BitmapImage
 * built from an absolute pack URI. No converter keeps state between calls, and every ConvertBack
 * throws NotImplementedException, so these bindings only work from source to target.
 */
using System;
using System.Windows.Data;
using CaldeRia.ClassLib;

namespace CaldeRia.Utility
{
    /// <summary>
    /// Produces the status text for a ClientTask; any other input, including null, gives an empty
    /// string.
    /// </summary>
    public class ShowCurrStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            if (value is ClientTask)
            {
                ClientTask task = value as ClientTask;
                // Starts empty so that any status without a case below falls through the default
                // branch and shows nothing.
                string retval = string.Empty;

                switch (task.CurrStatus)
                {
                    case enumTaskStatus.Pretreatment:
                        retval = LangHelper.GetLiteral("Utility.Converter.L27");
                        break;
                    case enumTaskStatus.Init:
                        retval = LangHelper.GetLiteral("Utility.Converter.L3");
                        break;
                    case enumTaskStatus.MD5Generating:
                        retval = LangHelper.GetLiteral("Utility.Converter.L16");
                        break;
                    case enumTaskStatus.MD5Generated:
                        retval = LangHelper.GetLiteral("Utility.Converter.L17");
                        break;
                    case enumTaskStatus.Completed:
                        // For plugin tasks the completed text depends on the task description:
                        // only a non-null TaskDesc with WhenTaskComplete.AutoDownload set gives
                        // L11, and a null TaskDesc gives L12. Every other submit type always gets
                        // L11.
                        if (task.SubmitType == SubmitType.Plugin)
                        {
                            if (task.TaskDesc != null && task.TaskDesc.WhenTaskComplete.AutoDownload)
                            {
                                retval = LangHelper.GetLiteral("Utility.Converter.L11");
                            }
                            else
                            {
                                retval = LangHelper.GetLiteral("Utility.Converter.L12");
                            }
                        }
                        else
                        {
                            retval = LangHelper.GetLiteral("Utility.Converter.L11");
                        }
                        break;
                    case enumTaskStatus.Abnormal:
                        retval = LangHelper.GetLiteral("Utility.Converter.L13");
                        break;
                    case enumTaskStatus.Zipping:
                        // The progress value is handled as text: only an 18-character rendering is
                        // split into counts, and any other length falls back to the generic L5
                        // text.
                        string progressText = task.ZipJob.Progress.ToString();
                        if (progressText.Length == 18)
                        {
                            // Characters 2 to 9 hold the completed count and characters 10 to 17
                            // the total. The round trip through ToInt32 strips leading zeros, so
                            // "00000012" and "00000040" become "12" and "40" for the L4 format.
                            // Non-digit characters there throw FormatException.
                            string completedCount = System.Convert.ToInt32(progressText.Substring(2, 8)).ToString();
                            string totalCount = System.Convert.ToInt32(progressText.Substring(10)).ToString();
                            retval = string.Format(LangHelper.GetLiteral("Utility.Converter.L4"), completedCount, totalCount);
                        }
                        else
                        {
                            retval = LangHelper.GetLiteral("Utility.Converter.L5");
                        }
                        break;
                    case enumTaskStatus.Zipped:
                        retval = LangHelper.GetLiteral("Utility.Converter.L6");
                        break;
                    case enumTaskStatus.Uploading:
                        // A suspended upload shows L24 whatever its progress. The percentage is
                        // only appended once progress is above zero.
                        if (task.IsSuspend)
                        {
                            retval = LangHelper.GetLiteral("Utility.Converter.L24");
                        }
                        else
                        {
                            if (task.UploadJob.Progress == 0)
                            {
                                retval = LangHelper.GetLiteral("Utility.Converter.L23");
                            }
                            else
                            {
                                retval = LangHelper.GetLiteral("Utility.Converter.L7");
                                // The fraction is scaled and truncated, not rounded. For example,
                                // 0.456 becomes 45.6, then 45, giving the L7 text followed by
                                // "45%".
                                retval = retval + ((int)(task.UploadJob.Progress * 100)).ToString() + "%";
                            }
                        }
                        break;
                    case enumTaskStatus.Uploaded:
                        retval = LangHelper.GetLiteral("Utility.Converter.L8");
                        break;
                    case enumTaskStatus.Downloading:
                        if (task.SubmitType == SubmitType.Plugin)
                        {
                            // Stays 0 when field 1 or field 2 is zero, so a zero total never
                            // causes a division and the task is shown as unfinished.
                            decimal percent = 0m;
                            // InstantMessaging is a comma-separated record. Field 1 divided by
                            // field 2 gives the completed fraction, field 5 and field 3 fill the
                            // format placeholders, and all six fields are required before
                            // any is read.
                            if (task.DownloadJob.InstantMessaging != null && task.DownloadJob.InstantMessaging.Split(',') != null && 
                                task.DownloadJob.InstantMessaging.Split(',').Length > 5)
                            {
                                // decimal.Parse follows the current culture and throws
                                // FormatException on text that is not a number, which would fail
                                // the whole conversion.
                                if (decimal.Parse(task.DownloadJob.InstantMessaging.Split(',')[1]) != 0m && decimal.Parse(task.DownloadJob.InstantMessaging.Split(',')[2]) != 0m)
                                {
                                    percent = decimal.Parse(task.DownloadJob.InstantMessaging.Split(',')[1]) / decimal.Parse(task.DownloadJob.InstantMessaging.Split(',')[2]);
                                }
                                // Clamps overshoot. For example, fields 30 and 20 give 1.5, which
                                // becomes 1 and selects the finished L26 text. Fields 5 and 20
                                // give 0.25 and select L9.
                                if (percent > 1)
                                {
                                    percent = 1;
                                }
                                if (percent != 1)
                                {
                                    retval = string.Format(LangHelper.GetLiteral("Utility.Converter.L9"), task.DownloadJob.InstantMessaging.Split(',')[5], task.DownloadJob.InstantMessaging.Split(',')[3]);                                                                
                                }
                                else
                                {
                                    retval = string.Format(LangHelper.GetLiteral("Utility.Converter.L26"), task.DownloadJob.InstantMessaging.Split(',')[5]);                                                                                                    
                                }
                            }
                            else
                            {
                                retval = LangHelper.GetLiteral("Utility.Converter.L18");                                
                            }

                            // Checked last so that a suspended plugin download replaces whatever
                            // text the record produced with L25.
                            if(task.IsSuspend)
                                retval = LangHelper.GetLiteral("Utility.Converter.L25");
                        }
                        else
                        {
                            // Unlike the plugin branch, the percentage is appended even when
                            // suspended, so the text reads L25 or L19 followed by, for example,
                            // "0%" when Progress is 0.
                            if (task.IsSuspend)
                                retval = LangHelper.GetLiteral("Utility.Converter.L25");
                            else
                                retval = LangHelper.GetLiteral("Utility.Converter.L19");
                            retval = retval + ((int)(task.DownloadJob.Progress * 100)).ToString() + "%";
                        }
                        break;
                    case enumTaskStatus.Downloaded:
                        retval = LangHelper.GetLiteral("Utility.Converter.L10");
                        break;
                    case enumTaskStatus.Arranging:
                        retval = LangHelper.GetLiteral("Utility.Converter.L21");
                        break;
                    case enumTaskStatus.Arranged:
                        retval = LangHelper.GetLiteral("Utility.Converter.L22");
                        break;
                    // Statuses with no case, such as Rendered or RenderingAndDownloading, return
                    // the empty string set above.
                    default:
                        break;
                }

                return retval;
            }
            else
            {
                return string.Empty;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Chooses an animated or finished render icon for a ClientTask and returns it as a relative
    /// pack path string, not an image object.
    /// </summary>
    public class ShowCurrRenderStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ClientTask)
            {
                ClientTask task = value as ClientTask;
                string retval = string.Empty;

                switch (task.CurrStatus)
                {
                    case enumTaskStatus.RenderingAndDownloading:
                        retval = "/CaldeRia;component/Images/render.gif";
                        break;
                    // Downloaded shares the in-progress animation with RenderingAndDownloading.
                    // Only Rendered and Completed switch to the finished icon.
                    case enumTaskStatus.Downloaded:
                        retval = "/CaldeRia;component/Images/render.gif";
                        break;
                    case enumTaskStatus.Rendered:
                    case enumTaskStatus.Completed:
                        retval = "/CaldeRia;component/Images/render_ok.png";
                        break;
                    // Every other status, and any non-ClientTask input, gives an empty string,
                    // which leaves the bound image source without a usable path.
                    default:
                        break;
                }
                return retval;
            }
            else
            {
                return string.Empty;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps a download fraction to text: negative values give nothing, 0 gives L18, values between
    /// 0 and 1 give L19 with a truncated percentage, and 1 or more gives L10.
    /// </summary>
    [ValueConversion(typeof(decimal), typeof(string))]
    public class DownLoadStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires a boxed decimal. A null value or any other numeric type, such as a
            // double, throws instead of converting.
            decimal progress = (decimal)value;
            if (progress < 0)
            {
                return "";
            }
            else if (progress == 0)
            {
                return LangHelper.GetLiteral("Utility.Converter.L18");
            }
            else if (progress < 1)
            {
                // Truncated, so 0.999 shows as 99% and never reaches 100% before the L10 text
                // takes over at exactly 1.
                return LangHelper.GetLiteral("Utility.Converter.L19") + ((int)(progress * 100)).ToString() + "%";
            }
            else if (progress == 1)
            {
                return LangHelper.GetLiteral("Utility.Converter.L10"); 
            }
            else   
            {
                // Values above 1 are treated the same as 1 rather than shown as more than 100%.
                return LangHelper.GetLiteral("Utility.Converter.L10");
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same thresholds as the download converter, but with the upload keys: L20 at zero, L7 with a
    /// percentage in between, and L8 from 1 up. The zero text differs from the L23 key that
    /// ShowCurrStatusConverter uses for a fresh upload.
    /// </summary>
    [ValueConversion(typeof(decimal), typeof(string))]
    public class UpLoadStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-decimal value throws here, exactly as in the download converter.
            decimal progress = (decimal)value;
            if (progress < 0)
            {
                return "";
            }
            else if (progress == 0)
            {
                return LangHelper.GetLiteral("Utility.Converter.L20");
            }
            else if (progress < 1)
            {
                return LangHelper.GetLiteral("Utility.Converter.L7") + ((int)(progress * 100)).ToString() + "%";
            }
            else if (progress == 1)
            {
                return LangHelper.GetLiteral("Utility.Converter.L8");
            }
            else
            {
                return LangHelper.GetLiteral("Utility.Converter.L8");
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Picks an icon path for an ExplorerInfo entry. Files always get one icon, and folders get one
    /// of three icons chosen by their transmission state.
    /// </summary>
    public class TypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ExplorerInfo)
            {
                ExplorerInfo info = value as ExplorerInfo;

                if (info.Type == EiType.File)
                {
                    return "/CaldeRia;component/Images/mfile.png";
                }
                // A folder whose TransmissionType matches none of the three checks falls out of
                // this block without choosing an icon.
                if (info.Type == EiType.Folder)
                {
                    if (info.TransmissionType == TransmissionType.Uploading)
                    {
                        return "/CaldeRia;component/Images/mfolderUpload.png";
                    }
                    if (info.TransmissionType == TransmissionType.Downloading)
                    {
                        return "/CaldeRia;component/Images/mfolderDownload.png";
                    }
                    if (info.TransmissionType == TransmissionType.Completed)
                    {
                        return "/CaldeRia;component/Images/mfolder.png";
                    }
                }

            }

            // Reached for non-ExplorerInfo input, for folders in an unmatched transmission state
            // and for any other EiType. The input object itself is handed back, not an image path.
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps an integer status code to one of three status images: codes 81, 71 and 9 give image 1,
    /// codes 7 and -1 give image 2, and every other code gives image 3.
    /// </summary>
    public class RenderStatusConventer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Every branch of the switch assigns the URI, so this initial value is only a
            // duplicate of the default case.
            string uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_3.png";
            // Unlike the two converters below, there is no null check. A null value throws
            // NullReferenceException, and text that does not parse as an integer throws
            // FormatException.
            int curStatus = int.Parse(value.ToString());
            switch (curStatus)
            {
                case 7:
                    uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_2.png";
                    break;
                case 81:
                    uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_1.png";
                    break;
                case 71:
                    uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_1.png";
                    break;
                case 9:
                    uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_1.png";
                    break;
                case -1:
                    uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_2.png";
                    break;
                default:
                    uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_3.png";
                    break;
            }
            // A new BitmapImage is created on every conversion. RelativeOrAbsolute accepts these
            // pack strings because they are absolute URIs.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps a status code to a coloured light image: 6 and 9 give the green light, 7 and 8 give the
    /// red light, and everything else gives the default light.
    /// </summary>
    public class TaskStatusConventer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string uri = "pack://application:,,,/CaldeRia;component/Images/light_b.png";
            // A null value skips the parse and keeps the default light instead of throwing. Any
            // non-null value must still print as an integer.
            if (value != null)
            {
                switch (int.Parse(value.ToString()))
                {
                    case 6:
                        uri = "pack://application:,,,/CaldeRia;component/Images/light_g.png";
                        break;
                    case 9:
                        uri = "pack://application:,,,/CaldeRia;component/Images/light_g.png";
                        break;
                    case 8:
                        uri = "pack://application:,,,/CaldeRia;component/Images/light_r.png";
                        break;
                    case 7:
                        uri = "pack://application:,,,/CaldeRia;component/Images/light_r.png";
                        break;
                    default:
                        uri = "pack://application:,,,/CaldeRia;component/Images/light_b.png";
                        break;
                }
            }
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Uses the same three status images as RenderStatusConventer but with its own codes: 5 gives
    /// image 1, 6 gives image 2, and null or any other code gives image 3.
    /// </summary>
    public class jobStatusConventer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_3.png";
            if (value != null)
            {
                // The value is read through its text form, so a boxed int or an integer string
                // both work. Other text throws FormatException.
                switch (int.Parse(value.ToString()))
                {
                    case 5:
                        uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_1.png";
                        break;
                    case 6:
                        uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_2.png";
                        break;
                    default:
                        uri = "pack://application:,,,/CaldeRia;component/Images/Render_status_3.png";
                        break;
                }
            }
            // As in the other image converters, a new BitmapImage is built per call from the
            // chosen absolute pack URI.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

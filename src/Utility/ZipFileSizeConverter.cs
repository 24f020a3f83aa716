/*
 * Shows a size for a ClientTask in a WPF binding. It takes the third comma-separated field of the
 * upload job's InstantMessaging while uploading or uploaded, or of the download job's while
 * downloading or downloaded, and formats it with Helper.ToGBMBKB. It reads the same text as
 * TransmissionSpeedConverter but needs at least three fields. Suspended tasks, a third field of
 * "0" or empty, other statuses and any failure give an empty string.
 */
using CaldeRia.ClassLib;
using System;
using System.Windows.Data;

namespace CaldeRia.Utility
{
    public class ZipFileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ClientTask)
            {
                try
                {
                    ClientTask task = value as ClientTask;
                    if (task.IsSuspend) return string.Empty;
                    if (task.CurrStatus == enumTaskStatus.Uploading || task.CurrStatus == enumTaskStatus.Uploaded)
                    {
                        // Length > 2 is what makes index 2 valid. "10,20" has only two fields, so
                        // it skips this branch.
                        if (task.UploadJob != null && task.UploadJob.InstantMessaging.Split(',') != null && task.UploadJob.InstantMessaging.Split(',').Length > 2)
                        {
                            // A third field of "0" or "" counts as no size. "10,20,0" shows
                            // nothing, while "10,20,5120" passes 5120 to ToGBMBKB.
                            if (task.UploadJob.InstantMessaging.Split(',')[2] != "0" && task.UploadJob.InstantMessaging.Split(',')[2] != "")
                            {
                                string[] sizes = task.UploadJob.InstantMessaging.Split(',');
                                return Helper.ToGBMBKB(long.Parse(sizes[2]));//size
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                    }
                    // Reached when the upload branch did not return, for example for download
                    // statuses.
                    if (task.CurrStatus == enumTaskStatus.Downloading || task.CurrStatus == enumTaskStatus.Downloaded)
                    {
                        if (task.DownloadJob != null && task.DownloadJob.InstantMessaging.Split(',') != null && task.DownloadJob.InstantMessaging.Split(',').Length > 2)
                        {
                            if (task.DownloadJob.InstantMessaging.Split(',')[2] != "0" && task.DownloadJob.InstantMessaging.Split(',')[2] != "")
                            {
                                string[] sizes = task.DownloadJob.InstantMessaging.Split(',');
                                return Helper.ToGBMBKB(long.Parse(sizes[2]));//size
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                    }
                }
                catch
                {
                    // long.Parse failures and a null InstantMessaging both end here as an empty
                    // string.
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

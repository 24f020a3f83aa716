/*
 * Formats a ClientTask's current transfer speed for a WPF binding. While the task is uploading or
 * uploaded, it reads the upload job's InstantMessaging text; while downloading or downloaded, it
 * reads the download job's. It takes the first two comma-separated numbers and shows their
 * difference through Helper.ToGBMBKB with "/s" appended. Suspended tasks, other statuses, a
 * missing job, too few fields and any parse failure all give an empty string.
 */
using CaldeRia.ClassLib;
using System;
using System.Windows.Data;

namespace CaldeRia.Utility
{
    public class TransmissionSpeedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ClientTask)
            {
                try
                {
                    ClientTask task = value as ClientTask;
                    string[] fields;
                    long speed;
                    // A suspended task shows no speed, and this check comes before any status
                    // test.
                    if (task.IsSuspend) return string.Empty;
                    if (task.CurrStatus == enumTaskStatus.Uploading || task.CurrStatus == enumTaskStatus.Uploaded)
                    {
                        // Split returns an array, never null, so the Length > 1 test is what
                        // guarantees fields[0] and fields[1] exist. A null InstantMessaging throws
                        // here and is caught below.
                        if (task.UploadJob != null && task.UploadJob.InstantMessaging.Split(',') != null && task.UploadJob.InstantMessaging.Split(',').Length > 1)
                        {         
                            fields = task.UploadJob.InstantMessaging.Split(',');
                            // Example: "1048576,3145728" gives 3145728 - 1048576 = 2097152, which
                            // is formatted with "/s" appended. A zero or negative difference shows
                            // "0KB/s" instead.
                            speed = long.Parse(fields[1]) - long.Parse(fields[0]);
                            if (speed > 0)
                            {
                                return Helper.ToGBMBKB(speed) + "/s";
                            }
                            else
                            {
                                return "0KB/s";
                            }
                        }
                    }
                    // Reached only when the upload branch did not return, for example for download
                    // statuses or an upload job with fewer than two fields.
                    if (task.CurrStatus == enumTaskStatus.Downloading || task.CurrStatus == enumTaskStatus.Downloaded)
                    {
                        if (task.DownloadJob != null && task.DownloadJob.InstantMessaging.Split(',') != null && task.DownloadJob.InstantMessaging.Split(',').Length > 1)
                        {
                            fields = task.DownloadJob.InstantMessaging.Split(',');
                            speed = long.Parse(fields[1]) - long.Parse(fields[0]);
                            if (speed > 0)
                            {
                                return Helper.ToGBMBKB(speed) + "/s";
                            }
                            else
                            {
                                return "0KB/s";
                            }
                        }
                    }
                }
                catch
                {
                    // long.Parse throws on non-numeric or out-of-range fields. This catch turns
                    // that, like any other exception, into an empty string.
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

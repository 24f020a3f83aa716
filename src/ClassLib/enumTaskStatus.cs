/*
 * Task lifecycle states whose numbers skip and do not follow declaration order.
 */
namespace CaldeRia.ClassLib
{
    public enum enumTaskStatus
    {

        Init = 0,

        MD5Generating = 5,

        MD5Generated = 6,

        Zipping = 11,

        Zipped = 12,

        Uploading = 21,

        Uploaded = 22,

        Arranging = 25,

        Arranged = 26,

        DownloadInit = 30,

        Downloading = 31,

        Downloaded = 32,

        Rendered = 33,

        /// <summary>
        /// RenderingAndDownloading is 1, below the staged codes declared above it.
        /// </summary>
        RenderingAndDownloading = 1,

        Completed = 2,

        /// <summary>
        /// Abnormal (-1) and Pretreatment (-100) both sort below Init.
        /// </summary>
        Abnormal = -1,

        Pause = 100,

        Pretreatment = -100
    }
}

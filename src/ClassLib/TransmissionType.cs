/*
 * Transfer states; an unset value defaults to Downloading, which is zero.
 */
namespace CaldeRia.ClassLib
{
    public enum TransmissionType
    { 
        Downloading = 0,
        Uploading = 1,
        Completed = 2
    }
}

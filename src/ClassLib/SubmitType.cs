/*
 * Two submit modes; default(SubmitType) is Manual, since Manual is zero.
 */
namespace CaldeRia.ClassLib
{
    public enum SubmitType
    {
        Manual = 0,
        Plugin = 1
    }
}

/*
 * Item kinds with single-bit values 1, 2 and 4; zero names none.
 */
namespace CaldeRia.ClassLib
{
    public enum EiType
    {
        RootFolder = 1,
        Folder = 2,
        File = 4
    }
}

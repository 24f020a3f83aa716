/*
 * Folder kinds; Assets and Other take the implicit values 4 and 5.
 */
namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 文件夹类型
    /// </summary>
    public enum FolderType
    {
        Root = 1,
        Project = 2,
        Output = 3,
        Assets, Other
    }
}

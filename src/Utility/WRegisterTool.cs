/*
 * Reads string values from the local machine registry: GetRegistryValue opens the subkey through
 * GetRegistryKey, reads one value, and disposes the key through the using block.
 */
using Microsoft.Win32;

namespace CaldeRia.Utility
{
    /// <summary>
    /// 注册表读取
    /// </summary>
    public class WRegisterTool
    {
        /// <summary>
        /// 注册表根键（插件只读取 HKEY_LOCAL_MACHINE）
        /// </summary>
        public enum WRegisterRootKeyType
        {
            HKEY_LOCAL_MACHINE
        }

        /// <summary>
        /// 以只读方式打开子键，不存在时返回 null
        /// </summary>
        public static RegistryKey GetRegistryKey(WRegisterRootKeyType root, string path)
        {
            // The root argument is not consulted. Every path opens read-only under
            // HKEY_LOCAL_MACHINE, with trailing backslashes trimmed first.
            return Registry.LocalMachine.OpenSubKey(path.TrimEnd('\\'));
        }

        /// <summary>
        /// 读取子键下的值，子键或值不存在时返回 null
        /// </summary>
        public static string GetRegistryValue(WRegisterRootKeyType root, string path, string name)
        {
            using (RegistryKey key = GetRegistryKey(root, path))
            {
                object value = key == null ? null : key.GetValue(name);
                // Non-string values such as DWORDs come back as their ToString text.
                return value == null ? null : value.ToString();
            }
        }
    }
}

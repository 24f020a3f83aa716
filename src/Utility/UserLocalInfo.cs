/*
 * Saves and loads XML the same way as LocalInfo, but under a folder named after the signed-in
 * account. Account "acct1" and fileName "cfg" give "\acct1\cfg.xhy", so CustomerInfo.UserInfo must
 * be set first.
 */
namespace CaldeRia.Utility
{
    public static class UserLocalInfo<T>
    {
        public static T Load(string fileName)
        {
            string path = string.Format("\\{0}\\{1}.xhy", CustomerInfo.UserInfo.AccountName,fileName);
            return Helper.XmlFileToObject<T>(path);
        }

        public static bool Save(T t, string fileName)
        {
            string path = string.Format("\\{0}\\{1}.xhy", CustomerInfo.UserInfo.AccountName, fileName);
            return Helper.ToXmlFile(t, path);
        }
    }
}

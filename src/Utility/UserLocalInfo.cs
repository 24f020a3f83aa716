namespace CaldeRia.Utility
{
    /// <summary>
    /// Per-user file path "\&lt;AccountName&gt;\&lt;fileName&gt;.xhy"; account "amy" and "cfg" give
    /// "\amy\cfg.xhy". CustomerInfo.UserInfo must be set.
    /// </summary>
    public static class UserLocalInfo<T>
    {
        public static T Load(string fileName)
        {
            string s = string.Format("\\{0}\\{1}.xhy", CustomerInfo.UserInfo.AccountName,fileName);
            var t = Helper.XmlFileToObject<T>(s);
            return t;
        }

        public static bool Save(T t, string fileName)
        {
            string s = string.Format("\\{0}\\{1}.xhy", CustomerInfo.UserInfo.AccountName, fileName);
            return Helper.ToXmlFile(t, s);
        }
    }
}

namespace CaldeRia.Utility
{
    /// <summary>
    /// Shared file path not tied to a user: "cfg" gives "\cfg.xhy".
    /// </summary>
    public static class LocalInfo<T>
    {
        public static T Load(string fileName)
        {
            string s=string.Format("\\{0}.xhy",fileName);
            var t = Helper.XmlFileToObject<T>(s);
            return t;
        }

        public static bool Save(T t,string fileName)
        {
            string s = string.Format("\\{0}.xhy", fileName);
            return Helper.ToXmlFile(t, s);
        }
    }
}

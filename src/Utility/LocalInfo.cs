/*
 * Loads and saves an object of type T as XML through Helper at the path "\<fileName>.xhy"; for
 * example, fileName "settings" gives "\settings.xhy".
 */
namespace CaldeRia.Utility
{
    public static class LocalInfo<T>
    {
        public static T Load(string fileName)
        {
            string path=string.Format("\\{0}.xhy",fileName);
            return Helper.XmlFileToObject<T>(path);
        }

        public static bool Save(T t,string fileName)
        {
            string path = string.Format("\\{0}.xhy", fileName);
            return Helper.ToXmlFile(t, path);
        }
    }
}

/*
 * Holds two plugin path strings, one per host program named in the properties, as plain get/set
 * properties with no checks; unset values stay null.
 */
namespace CaldeRia.ClassLib
{
    public class UserConfig
    {
        private string _PluginPathof3DMAX;

        public string PluginPathof3DMAX
        {
            get { return _PluginPathof3DMAX; }
            set { _PluginPathof3DMAX = value; }
        }

        private string _PluginPathofMAYA;

        public string PluginPathofMAYA
        {
            get { return _PluginPathofMAYA; }
            set { _PluginPathofMAYA = value; }
        }
    }
}

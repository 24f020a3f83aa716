/*
 * Holds the logged-in session's shared state as process-wide static fields, each exposed through a
 * plain get/set property with no validation, copying or locking. Every field is null (or false for
 * the guide flag) until some caller assigns it, so readers must handle null before the first
 * assignment. Lists and dictionaries are stored by reference, so a later change made through any
 * holder of that reference is seen by every reader.
 */
using System.Collections.Generic;
using CaldeRia.ClassLib;
using System.Windows;

namespace CaldeRia.Utility
{
    //登陆信息 ， 暂时放这里
    public static class CustomerInfo
    {
        private static UserInfo userInfo;
        private static List<ClientTask> clientTasks;
        /// <summary>
        /// Keyed by string. Assigning through the setter replaces the whole map rather than merging
        /// into the existing one.
        /// </summary>
        private static Dictionary<string, TaskDesc> mayaAbundants;
        private static List<LoginUserName> loginUserNames;
        private static List<InstalledPluginInfo> installedPluginInfos;
        /// <summary>
        /// The public property over this field keeps the lowercase name pcnList, so callers write
        /// CustomerInfo.pcnList.
        /// </summary>
        private static Dictionary<string, string> _pcnList;
        /// <summary>
        /// Maps a string key to a flag. Reading a key that is not present through the dictionary
        /// indexer throws KeyNotFoundException, so unknown keys need TryGetValue or ContainsKey.
        /// </summary>
        private static Dictionary<string, bool> _projectCanDownLoad;
        private static StatusInfo statusInfo;
        private static List<MessageInfo> messageList;
        private static PluginInfo pluginInfo;
        private static bool _isOpenOpenationGuide;

        public static UserInfo UserInfo
        {
            get { return CustomerInfo.userInfo; }
            set { CustomerInfo.userInfo = value; }
        }
        public static List<ClientTask> ClientTasks
        {
            get { return CustomerInfo.clientTasks; }
            set { CustomerInfo.clientTasks = value; }
        }
        public static Dictionary<string, TaskDesc> MayaAbundants
        {
            get { return CustomerInfo.mayaAbundants; }
            set { CustomerInfo.mayaAbundants = value; }
        }
        public static List<LoginUserName> LoginUserNames
        {
            get { return CustomerInfo.loginUserNames; }
            set { CustomerInfo.loginUserNames = value; }
        }

        public static List<InstalledPluginInfo> InstalledPluginInfos
        {
            get { return CustomerInfo.installedPluginInfos; }
            set { CustomerInfo.installedPluginInfos = value; }
        }


        public static Dictionary<string , string> pcnList
        {
            get { return CustomerInfo._pcnList; }
            set { CustomerInfo._pcnList = value; }
        }
        public static Dictionary<string , bool> ProjectCanDownLoad
        {
            get { return CustomerInfo._projectCanDownLoad; }
            set { CustomerInfo._projectCanDownLoad = value; }
        }

        public static StatusInfo StatusInfo
        {
            get { return CustomerInfo.statusInfo; }
            set { CustomerInfo.statusInfo = value; }
        }

        public static List<MessageInfo> MessageList
        {
            get { return messageList; }
            set { messageList = value; }
        }

        public static PluginInfo PluginInfo
        {
            get { return pluginInfo; }
            set { pluginInfo = value; }
        }

        public static bool IsOpenOpenationGuide
        {
            get{ return _isOpenOpenationGuide; }
            set { _isOpenOpenationGuide = value; }
        }
    }
}

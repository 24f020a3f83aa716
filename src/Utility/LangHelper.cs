/*
 * Merges a language's XAML resource dictionary into the application resources and reads localized
 * strings back from them by key; GetLangs returns a fixed list of two language codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Configuration;

namespace CaldeRia.Utility
{
    public class LangHelper
    {
        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="langType"></param>
        public static void SwitchLang(string langType = "")
        {
            // An empty argument falls back to the Lang app setting, so "en-us", for example, loads
            // /Resources/Langs/en-us.xaml. Each call adds another merged dictionary rather than
            // replacing earlier ones.
            if (string.IsNullOrEmpty(langType))
                langType = ConfigurationManager.AppSettings.Get("Lang");
            string langFileStr = string.Format(@"/Resources/Langs/{0}.xaml", langType);
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(langFileStr, UriKind.RelativeOrAbsolute) });
        }
        public static string GetLiteral(string key)
        {
            try
            {
                // A missing key or a lookup error gives an empty string.
                if (Application.Current.Resources.Contains(key)) return Application.Current.Resources[key].ToString();
            }
            catch (Exception ex)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取语言列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetLangs()
        {
            return new List<string>() 
            {
                "zh-cn",
                "en-us"
            };
        }
    }
}

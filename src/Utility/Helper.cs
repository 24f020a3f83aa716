/*
 * Extension helpers that turn objects into XML or JSON text and back, and save or load XML and
 * text files. Names without a drive are placed under an InfoFiles folder in the application base
 * directory. The class also searches WPF visual trees, silences a WebBrowser, converts byte counts
 * to and from unit strings, and adds or strips a UTF-8 byte order mark. Most helpers catch their
 * own exceptions and return false, null, default(T) or 0 instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeRia.Utility
{
    public static class Helper
    {
        #region Object To XML
        /// <summary>
        /// Object To XML
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string ToXML(this object o)
        {
            XmlSerializer xmlSer = new XmlSerializer(o.GetType());
            using (MemoryStream ms = new MemoryStream())
            {
                XmlTextWriter writer = new XmlTextWriter(ms, Encoding.UTF8);
                xmlSer.Serialize(writer, o);
                // Closing the writer flushes the serialized bytes into the memory stream before
                // ToArray reads them; ToArray still works after the stream is closed.
                writer.Close();
                return Encoding.UTF8.GetString(ms.ToArray());
            }

        }

        /// <summary>
        /// XML To Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T XMLToObject<T>(this string xml)
        {
            // Any parse error or type mismatch returns default(T), which is null for reference
            // types, instead of throwing.
            try
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                StreamReader sr = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)), Encoding.UTF8);

                return (T)xmlSer.Deserialize(sr);

            }
            catch { return default(T); }
        }

        #endregion Object To XML

        #region Json
        /// <summary>
        /// Returns null if serialization throws, for example on a self-referencing object graph.
        /// </summary>
        public static string ToJson(this object o)
        {
            try
            {
                return JsonConvert.SerializeObject(o);
            }
            catch { return null; }
        }
        /// <summary>
        /// Returns default(T) for malformed JSON or for a value that cannot be converted to T.
        /// </summary>
        public static T JsonToObject<T>(this string json)
        {
            try
            {
                return (T)JsonConvert.DeserializeObject(json, typeof(T));
            }
            catch { return default(T); }
        }
        #endregion

        #region Object To File
        /// <summary>
        /// Object to File
        /// </summary>
        /// <param name="o"></param>
        public static bool ToXmlFile(this object o, string filename)
        {
            try
            {
                // A name without ":\" counts as relative and is placed under InfoFiles in the
                // application base directory, with leading backslashes trimmed. For example,
                // "\cfg\a.xml" becomes the base directory + "\InfoFiles\cfg\a.xml".
                if (!filename.Contains(":\\"))
                    filename = AppDomain.CurrentDomain.BaseDirectory + @"\InfoFiles\" + filename.TrimStart(@"\".ToCharArray());
                // dir is everything up to and including the last backslash, so the folder exists
                // before writing. Any existing file is deleted so the new XML replaces it
                // entirely.
                string dir = filename.Substring(0, filename.LastIndexOf(@"\") + 1);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                if (File.Exists(filename)) File.Delete(filename);
                XmlSerializer xmlSer = new XmlSerializer(o.GetType());
                XmlTextWriter writer = new XmlTextWriter(filename, Encoding.UTF8);
                xmlSer.Serialize(writer, o);
                writer.Close();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// File to Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static T XmlFileToObject<T>(this string filename)
        {
            try
            {
                // Follows the same relative-path rule as ToXmlFile. The method's own catch handles
                // the missing-file exception, so a missing file and unreadable content both return
                // default(T).
                if (!filename.Contains(":\\"))
                    filename = AppDomain.CurrentDomain.BaseDirectory + @"\InfoFiles\" + filename.TrimStart(@"\".ToCharArray());
                if (File.Exists(filename))
                {
                    XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                    using (FileStream fs = new FileStream(filename, FileMode.Open))
                    {
                        T result = (T)xmlSer.Deserialize(fs);
                        fs.Close();
                        return result;
                    }
                }
                else
                {
                    throw new FileNotFoundException(filename);
                }
            }
            catch { return default(T); }
        }

        public static bool SaveFile(string filename, string content)
        {
            try
            {
                if (!filename.Contains(":\\"))
                    filename = AppDomain.CurrentDomain.BaseDirectory + @"\InfoFiles\" + filename.TrimStart(@"\".ToCharArray());
                string dir = filename.Substring(0, filename.LastIndexOf(@"\") + 1);
                // The .xhy extension is added only when no dot appears anywhere in the path,
                // including its directory part.
                if (!filename.Contains(".")) filename += ".xhy";
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                // Deleting first matters because File.OpenWrite does not truncate an existing
                // file, so shorter content would otherwise leave old bytes at the end. The text is
                // written as UTF-8 with no preamble.
                if (File.Exists(filename)) File.Delete(filename);
                using (FileStream fs = File.OpenWrite(filename))
                {
                    byte[] data = Encoding.UTF8.GetBytes(content);
                    fs.Write(data, 0, data.Length);
                }
                return true;
            }
            catch { return false; }
        }
        #endregion Object To File
        /// <summary>
        /// 禁用错误脚本提示
        /// </summary>
        /// <param name="webBrowser"></param>
        /// <param name="hide"></param>
        public static void SuppressScriptErrors(this System.Windows.Controls.WebBrowser webBrowser, bool hide)
        {
            // Uses reflection to read the private field named _axIWebBrowser2 from the WebBrowser,
            // then sets a Silent property on the object it holds through late binding. The method
            // returns without effect if the field is not found or still holds null.
            System.Reflection.FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }

        public static string ToGBMBKB(this long size)
        {
            // The unit thresholds use integer division, so a unit is chosen once the size reaches
            // one whole unit, while the shown value is rounded to two decimals. For example, 1536
            // gives "1.5K", 1048576 gives "1M" and 500 gives "500B".
            if ((size / 1024 / 1024 / 1024) >= 1)//>=1GB
                return (Math.Round(size / (1024f * 1024f * 1024f), 2)).ToString() + @"G";
            else if ((size / 1024 / 1024) >= 1)
                return (Math.Round(size / (1024f * 1024f), 2)).ToString() + @"M";
            else if ((size / 1024) >= 1)
                return (Math.Round(size / 1024f, 2)).ToString() + @"K";
            else
                return size + "B";
        }

        public static long ToByteSize(this string size)
        {
            long result = 0;
            try
            {
                // Reverses ToGBMBKB by checking for K, then M, then G, then B, and multiplying by
                // the matching power of 1024, so "1.5K" gives 1536. Unparsable text yields 0;
                // "1.5KB", for example, becomes "1.5B" after the K is removed and fails to parse.
                if (size.IndexOf(@"K") != -1)
                    result = Convert.ToInt64(Convert.ToDecimal(size.Replace("K", "")) * 1024);
                else if (size.IndexOf(@"M") != -1)
                    result = Convert.ToInt64(Convert.ToDecimal(size.Replace("M", "")) * 1024 * 1024);
                else if (size.IndexOf(@"G") != -1)
                    result = Convert.ToInt64(Convert.ToDecimal(size.Replace("G", "")) * 1024 * 1024 * 1024);
                else
                    result = Convert.ToInt64(Convert.ToDecimal(size.Replace("B", "")));
            }
            catch
            { }
            return result;
        }

        public static TreeViewItem GetParentItem(this TreeViewItem item)
        {
            if (item != null)
            {
                DependencyObject obj = VisualTreeHelper.GetParent(item);
                TreeViewItem itemParent = obj as TreeViewItem;
                // Climbs past intermediate visuals that are not TreeViewItems to reach the
                // enclosing item, or null past the root.
                while (itemParent == null && obj != null)
                {
                    obj = VisualTreeHelper.GetParent(obj);
                    itemParent = obj as TreeViewItem;
                }
                return itemParent;
            }
            else
            {
                return null;
            }
        }

        public static childItem FindVisualChild<childItem>(this System.Windows.FrameworkElement obj, string name)
             where childItem : System.Windows.FrameworkElement
        {
            // Searches depth-first, checking each child before its descendants, and returns the
            // first element whose type and Name both match, or null. obj itself is not checked,
            // and children that are not FrameworkElements are skipped together with everything
            // below them.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                System.Windows.FrameworkElement child = VisualTreeHelper.GetChild(obj, i) as System.Windows.FrameworkElement;
                if (child != null && child is childItem && child.Name == name)
                    return (childItem)child;
                else
                {
                    if (child != null)
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child, name);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                    else
                        continue;
                }
            }
            return null;
        }


         public static string ToBomUtf8(this string str)
        {
            try
            {
                // Prepends the UTF-8 preamble bytes and decodes the result again, so the returned
                // string is the input preceded by the U+FEFF character.
                Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
                System.Text.UTF8Encoding utfWithBom = new System.Text.UTF8Encoding(true);
                bytes = utfWithBom.GetPreamble().Concat(bytes).ToArray();
                return utfWithBom.GetString(bytes);
            }
            catch (Exception ex) {
                return str;
            }
        }

        public static string ToNoBomUtf8(this string str)
        {
            try
            {
                // A leading U+FEFF encodes to the same three bytes as the preamble, so it is
                // dropped, which undoes ToBomUtf8; other text is returned re-decoded. A null input
                // makes GetBytes throw, and the method then returns null.
                Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
                System.Text.UTF8Encoding utfWithBom = new System.Text.UTF8Encoding(true);
                System.Text.UTF8Encoding utfWithOutBom = new System.Text.UTF8Encoding(false);
                if (bytes.Take(3).SequenceEqual(utfWithBom.GetPreamble()))
                    bytes = bytes.Skip(3).ToArray();
                return utfWithOutBom.GetString(bytes);
            }
            catch (Exception ex)
            {
                return str;
            }
        }

    }
}

/*
 * Abstract base for product-specific installers that copy plugin package folders from ROOTPATH
 * PluginSetupPackages into an installed product's folder. Subclasses supply the product name,
 * detection, and relative folder and file names; the base picks the version folder (falling back
 * to common), rewrites the client-path and billing files in that package, maps each relative path
 * onto the install path (inserting bin when the path contains Maya), then copies, deletes or
 * checks files. ProductSetupPath and ProductVersion are shared state set by GetSetupFileInfos and
 * GetBillingSuiteFileInfo, and the parameterless PluginSetup, PluginDelete and UpdateBillingSuite
 * require them first. File work runs through a delegate's asynchronous call while the caller
 * polls, and failures are logged and returned as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaldeRia.Utility;
using System.IO;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 安装插件接口(所有插件必须继承此接口、并实现接口方法)
    /// </summary>
    public abstract class IPlugin
    {
        #region 属性字段
        private string productVersion;
        /// <summary>
        /// Set by GetSetupFileInfos and GetBillingSuiteFileInfo; the parameterless PluginSetup,
        /// PluginDelete and UpdateBillingSuite throw while this or ProductSetupPath is null or
        /// empty.
        /// </summary>
        public string ProductVersion
        {
            get { return productVersion; }
            set { productVersion = value; }
        }

        private string productSetupPath;
        /// <summary>
        /// Expected to end with a separator: every target path drops its last character before
        /// appending a relative path that starts with a backslash.
        /// </summary>
        public string ProductSetupPath
        {
            get { return productSetupPath; }
            set { productSetupPath = value; }
        }

        private string pluginVersion;
        public string PluginVersion
        {
            get { return pluginVersion; }
            set { pluginVersion = value; }
        }
        #endregion

        #region 公共方法    
        /// <summary>
        /// 获取产品名称
        /// </summary>
        /// <returns></returns>
        public abstract string GetProductName();
        /// <summary>
        /// Calls GetProductName on each read; the same name selects the package folder under
        /// PluginSetupPackages.
        /// </summary>
        public string ProductName
        {
            get { return GetProductName(); }
        }

        /// <summary>
        /// 获取插件全类名
        /// </summary>
        /// <returns></returns>
        public abstract string GetClsType();

        /// <summary>
        /// 判断产品文件是否存在
        /// </summary>
        /// <param name="productSetupPath"></param>
        /// <param name="productVersion"></param>
        /// <returns></returns>
        public abstract bool IsProductExist(out string productSetupPath, out string productVersion);
        /// <summary>
        /// 判断产品文件是否存在
        /// </summary>
        /// <param name="productExeFileFullPath"></param>
        /// <param name="productVersion"></param>
        /// <returns></returns>
        public abstract bool IsProductExist(string productExeFileFullPath, string productVersion);

        /// <summary>
        /// 获取插件文件集合
        /// </summary>
        /// <returns></returns>
        public abstract List<string> GetSetupFileNames();

        /// <summary>
        /// 获取客户端链接地址文件
        /// </summary>
        /// <returns></returns>
        public abstract string GetClientSetupPathFileName();

        /// <summary>
        /// 获取计费套餐文件
        /// </summary>
        /// <returns></returns>
        public abstract string GetBillingSuiteFileName();

        /// <summary>
        /// 获取插件安装文件
        /// </summary>
        /// <returns></returns>
        public virtual List<SetupFileInfo> GetSetupFileInfos(string productSetupPath, string productVersion)
        {
            // Stores the arguments as shared state first, so later parameterless calls act on this
            // product even if the method throws further down.
            this.ProductSetupPath = productSetupPath;
            this.ProductVersion = productVersion;
            //获取插件安装文件根目录
            var sourceRootPath = CONSTANT.ROOTPATH + "PluginSetupPackages";
            var productFolderName = productVersion;
            var productName = @"\" + this.GetProductName() + @"\";
            // Falls back to the shared package when no folder matches the version, e.g. MAYA with
            // version 2018 uses PluginSetupPackages\MAYA\2018 if it exists, otherwise
            // PluginSetupPackages\MAYA\common.
            if (!System.IO.Directory.Exists(sourceRootPath + productName + productFolderName)) productFolderName = "common";
            sourceRootPath = sourceRootPath + productName + productFolderName;
            var clientSetupPath = sourceRootPath + this.GetClientSetupPathFileName();
            #region 插件安装程序URL使用
            // FileMode.Truncate empties the existing file and throws if it does not exist; this
            // sits outside the try, so a missing client-path file aborts the whole call.
            FileStream fs = new FileStream(clientSetupPath, FileMode.Truncate, FileAccess.ReadWrite);
            fs.Close();
            // OpenWrite does not shorten a file, so the truncation above keeps bytes of a longer
            // previous value from surviving after the new text.
            using (FileStream fsWrite = File.OpenWrite(clientSetupPath))
            {
                // The package copy now holds ROOTPATH as UTF-8 text and is copied with its folder
                // when that folder is a setup entry.
                byte[] data = Encoding.UTF8.GetBytes(CONSTANT.ROOTPATH);
                fsWrite.Write(data, 0, data.Length);
                fsWrite.Close();
            }
            #endregion


            // Any failure here (request, parsing, a null list, a missing billing file) is
            // swallowed and installation continues with whatever the billing file then holds.
            try
            {
                #region 更新计费套餐插件
                // Requests the billing packages for the current account with type 01;
                // EscalateBillingSuite sends the same request.
                var dic = new { accountSid = CustomerInfo.UserInfo.AccountSID, type = "01" };
                var billSuiteJson = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_BILLING, Helper.ToJson(dic), 0, 0);
                List<BillSuite> billSuites = Helper.JsonToObject<List<BillSuite>>(billSuiteJson);
                System.Text.StringBuilder bsSb = new StringBuilder();
                // Each package contributes its description plus a line break, so two packages give
                // two lines; a null list throws here and is caught below.
                billSuites.ForEach(bs => { bsSb.AppendLine(bs.description); });

                var billSuiteContent = bsSb.ToString();
                string billingPath = sourceRootPath + this.GetBillingSuiteFileName();
                fs = new FileStream(billingPath, FileMode.Truncate, FileAccess.ReadWrite);
                fs.Close();
                using (FileStream fsWrite = File.OpenWrite(billingPath))
                {
                    byte[] data = Encoding.UTF8.GetBytes(billSuiteContent);
                    fsWrite.Write(data, 0, data.Length);
                    fsWrite.Close();
                }
                #endregion
            }
            catch { }

            // Each entry is a folder path relative to the package root, starting and ending with a
            // backslash.
            var setupFileNames = this.GetSetupFileNames();
            List<SetupFileInfo> setupFileInfos = new List<SetupFileInfo>();
            // Case-sensitive test on the install path, not on the product name: any path
            // containing Maya gets a bin segment before the relative path.
            if (productSetupPath.Contains("Maya"))
            {
                // Example: install path C:\Apps\Maya2018\ and entry \plug-ins\ give target
                // C:\Apps\Maya2018\bin\plug-ins\ and source <package>\plug-ins\.
                setupFileNames.ForEach(fp => setupFileInfos.Add(new SetupFileInfo() { SetupFileSourcePath = sourceRootPath + fp, SetupFileTargetPath = this.ProductSetupPath.Substring(0, this.ProductSetupPath.Length - 1) + @"\bin" + fp }));
            }
            else
            {
                // Example: C:\Apps\3ds Max 2014\ with \Scripts\Startup\ gives C:\Apps\3ds Max
                // 2014\Scripts\Startup\; an empty install path throws in Substring.
                setupFileNames.ForEach(fp => setupFileInfos.Add(new SetupFileInfo() { SetupFileSourcePath = sourceRootPath + fp, SetupFileTargetPath = this.ProductSetupPath.Substring(0, this.ProductSetupPath.Length - 1) + fp }));
            }

            return setupFileInfos;
        }

        /// <summary>
        /// 获取插件版本
        /// </summary>
        /// <param name="ProductVersion"></param>
        /// <returns></returns>
        public virtual string GetPluginVersion(string ProductVersion)
        {
            // Unlike GetSetupFileInfos, the fallback to common here depends on version.ver
            // existing, not on the version folder existing.
            string versionUrl = CONSTANT.ROOTPATH + "PluginSetupPackages" + @"\" + this.GetProductName() + @"\" + ProductVersion + @"\version.ver";
            if (File.Exists(versionUrl))
            {
                try
                {
                    using (var src = new StreamReader(versionUrl, System.Text.Encoding.Default))
                    {
                        // Only the first line is the version; an empty file yields null rather
                        // than 0.
                        string version = src.ReadLine();
                        src.Close();
                        return version;
                    }
                }
                catch
                {
                    // A read failure reports 0 without trying the common folder.
                    return "0";
                }

            }

            versionUrl = CONSTANT.ROOTPATH + "PluginSetupPackages" + @"\" + this.GetProductName() + @"\common" + @"\version.ver";
            if (File.Exists(versionUrl))
            {
                try
                {
                    using (var src = new StreamReader(versionUrl, System.Text.Encoding.Default))
                    {
                        string version = src.ReadLine();
                        src.Close();
                        return version;
                    }
                }
                catch
                {
                    return "0";
                }
            }
            return "0";
        }

        /// <summary>
        /// 安装插件
        /// </summary>
        /// <returns></returns>
        public virtual bool PluginSetup()
        {
            // Needs both properties from an earlier GetSetupFileInfos or GetBillingSuiteFileInfo
            // call or direct assignment.
            if (string.IsNullOrEmpty(this.ProductSetupPath) || string.IsNullOrEmpty(this.ProductVersion)) throw new Exception("请先为ProductSetupPath和ProductVersion赋值");
            return PluginSetup(this.ProductSetupPath, this.ProductVersion);
        }

        /// <summary>
        /// 安装插件
        /// </summary>
        /// <param name="productSetupPath"></param>
        /// <param name="productVersion"></param>
        /// <returns></returns>
        public virtual bool PluginSetup(string productSetupPath, string productVersion)
        {
            Func<bool> func = () =>
            {
                // This also rewrites the package's client-path and billing files and refreshes the
                // shared properties before any copying.
                List<SetupFileInfo> setupFileInfos = this.GetSetupFileInfos(productSetupPath, productVersion);
                foreach (var setupFileInfo in setupFileInfos)
                {
                    // Entries whose source folder is missing are skipped silently.
                    if (System.IO.Directory.Exists(setupFileInfo.SetupFileSourcePath))
                    {
                        DirectoryInfo di = new DirectoryInfo(setupFileInfo.SetupFileSourcePath);
                        // Cuts after the last backslash; since targets end with one, this is the
                        // whole target folder, created when absent.
                        var setupFileInfoDi = setupFileInfo.SetupFileTargetPath.Substring(0, setupFileInfo.SetupFileTargetPath.LastIndexOf(@"\") + 1);
                        if (!System.IO.Directory.Exists(setupFileInfoDi)) System.IO.Directory.CreateDirectory(setupFileInfoDi);
                        // GetFiles is not recursive, so only files directly in this folder are
                        // copied; nested folders need their own entries, which is why subclasses
                        // list each subfolder.
                        foreach (var fsi in di.GetFiles())
                        {
                            System.IO.File.Copy(fsi.FullName, setupFileInfo.SetupFileTargetPath + fsi.Name, true);
                        }
                    }
                }
                return true;
            };

            try
            {
                // Runs the work on a thread-pool thread while this thread sleeps in 100 ms steps,
                // so the call still blocks its caller until the copy ends.
                IAsyncResult funcAR = func.BeginInvoke(null, null);
                while (!funcAR.IsCompleted)
                {
                    System.Threading.Thread.Sleep(100);
                }

                // EndInvoke returns the delegate's result or rethrows an exception raised inside
                // it, which the catch logs and turns into false.
                return func.EndInvoke(funcAR);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "Content.ucPluginInstallation.PluginSetup");
                return false;
            }
        }

        /// <summary>
        /// 卸载插件
        /// </summary>
        /// <returns></returns>
        public virtual bool PluginDelete()
        {
            if (string.IsNullOrEmpty(this.ProductSetupPath) || string.IsNullOrEmpty(this.ProductVersion)) throw new Exception("请先为ProductSetupPath和ProductVersion赋值");
            return PluginDelete(this.ProductSetupPath, this.ProductVersion);
        }

        public virtual bool PluginDelete(string productSetupPath, string productVersion)
        {
            Func<bool> func = () =>
            {
                // Resolves the same entries as installation, so removal also rewrites the
                // package's client-path and billing files and calls the billing service.
                List<SetupFileInfo> setupFileInfos = this.GetSetupFileInfos(productSetupPath, productVersion);
                foreach (var setupFileInfo in setupFileInfos)
                {
                    if (System.IO.Directory.Exists(setupFileInfo.SetupFileSourcePath))
                    {
                        DirectoryInfo di = new DirectoryInfo(setupFileInfo.SetupFileSourcePath);
                        foreach (var fsi in di.GetFiles())
                        {
                            // Deletes only target files whose names match files now in the package
                            // folder; folders and other files at the target stay.
                            if (System.IO.File.Exists(setupFileInfo.SetupFileTargetPath + fsi.Name))
                            {
                                System.IO.File.Delete(setupFileInfo.SetupFileTargetPath + fsi.Name);
                            }
                        }
                    }
                }
                return true;
            };

            try
            {
                IAsyncResult funcAR = func.BeginInvoke(null, null);
                while (!funcAR.IsCompleted)
                {
                    System.Threading.Thread.Sleep(100);
                }

                return func.EndInvoke(funcAR);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "Content.ucPluginInstallation.PluginSetup");
                return false;
            }
        }

        /// <summary>
        /// 更新时获取计费套餐参数（SetupFileInfo.SetupFileSourcePath:项目中存放计费套餐文件抵制、SetupFileInfo.SetupFileTargetPath：计费套餐文件要粘贴到的路径）
        /// </summary>
        /// <param name="productSetupPath"></param>
        /// <param name="productVersion"></param>
        /// <returns></returns>
        public virtual SetupFileInfo GetBillingSuiteFileInfo(string productSetupPath, string productVersion)
        {
            // Sets the same shared state as GetSetupFileInfos but writes no files and sends no
            // request.
            this.ProductSetupPath = productSetupPath;
            this.ProductVersion = productVersion;
            //获取插件安装文件根目录
            var sourceRootPath = CONSTANT.ROOTPATH + "PluginSetupPackages";
            var productFolderName = productVersion;
            var productName = @"\" + this.GetProductName() + @"\";
            if (!System.IO.Directory.Exists(sourceRootPath + productName + productFolderName)) productFolderName = "common";
            sourceRootPath = sourceRootPath + productName + productFolderName;
            var billingSuitePath = this.GetBillingSuiteFileName();
            // Same bin mapping as the setup files, so the billing file lands where a full install
            // put it.
            if (productSetupPath.Contains("Maya"))
            {
                return new SetupFileInfo()
                {
                    SetupFileSourcePath = sourceRootPath + billingSuitePath,
                    SetupFileTargetPath = this.ProductSetupPath.Substring(0, this.ProductSetupPath.Length - 1) + @"\bin" + billingSuitePath
                };
            }
            else
            {
                return new SetupFileInfo()
                {
                    SetupFileSourcePath = sourceRootPath + billingSuitePath,
                    SetupFileTargetPath = this.ProductSetupPath.Substring(0, this.ProductSetupPath.Length - 1) + billingSuitePath
                };
            }
        }

        /// <summary>
        /// 更新本地的计费套餐
        /// </summary>
        /// <returns></returns>
        public virtual bool UpdateBillingSuite()
        {
            if (string.IsNullOrEmpty(this.ProductSetupPath) || string.IsNullOrEmpty(this.ProductVersion)) throw new Exception("请先为ProductSetupPath和ProductVersion赋值");
            return UpdateBillingSuite(this.ProductSetupPath, this.ProductVersion);
        }

        /// <summary>
        /// 更新本地的计费套餐
        /// </summary>
        /// <param name="productSetupPath"></param>
        /// <param name="productVersion"></param>
        /// <returns></returns>
        public virtual bool UpdateBillingSuite(string productSetupPath, string productVersion)
        {
            Func<bool> func = () =>
            {
                SetupFileInfo billingSuiteInfo = this.GetBillingSuiteFileInfo(productSetupPath, productVersion);
                // Target folder is the file path up to and including its last backslash, created
                // when missing.
                var billingSuiteInfoDi = billingSuiteInfo.SetupFileTargetPath.Substring(0, billingSuiteInfo.SetupFileTargetPath.LastIndexOf(@"\") + 1);
                if (!Directory.Exists(billingSuiteInfoDi)) Directory.CreateDirectory(billingSuiteInfoDi);
                // Copies the package's billing file as last written by GetSetupFileInfos or
                // EscalateBillingSuite; a missing source throws and ends as false.
                System.IO.File.Copy(billingSuiteInfo.SetupFileSourcePath, billingSuiteInfo.SetupFileTargetPath, true);
                return true;
            };
            try
            {
                IAsyncResult funcAR = func.BeginInvoke(null, null);
                while (!funcAR.IsCompleted)
                {
                    System.Threading.Thread.Sleep(100);
                }
                return func.EndInvoke(funcAR);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "Content.ucPluginInstallation.UpdateBillingSuite");
                return false;
            }
        }

        /// <summary>
        /// 更新本地的计费套餐
        /// </summary>
        /// <returns></returns>
        public virtual bool EscalateBillingSuite()
        {
            try
            {
                // Stays false unless at least one stored billing file is rewritten; a null parse
                // result also returns false.
                bool result = false;
                var dic = new { accountSid = CustomerInfo.UserInfo.AccountSID, type = "01" };
                var billSuiteJson = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_BILLING, Helper.ToJson(dic), 0, 0);
                List<BillSuite> billSuites = Helper.JsonToObject<List<BillSuite>>(billSuiteJson);
                if (billSuites != null)
                {
                    System.Text.StringBuilder bsSb = new StringBuilder();
                    billSuites.ForEach(bs => { bsSb.AppendLine(bs.description); });
                    var billSuiteContent = bsSb.ToString();
                    // Hash of the text as built, including the line break after the last
                    // description.
                    var newBillingSuiteHash = MD5Helper.GetMD5String(billSuiteContent);
                    // UTF-8 without byte order mark for reading and writing, so rewritten files
                    // carry no BOM.
                    var utf8NoBOM = new System.Text.UTF8Encoding(false);
                    #region 循环遍历插件目录，集中找合计费套餐,存在就处理，不存在就不处理
                    // Visits every subfolder of the product's package folder, each version folder
                    // and common; GetDirectories returns full paths, so the relative file name can
                    // be appended.
                    string[] productPaths = Directory.GetDirectories(CONSTANT.ROOTPATH + "PluginSetupPackages" + @"\" + this.GetProductName());
                    foreach (var productPath in productPaths)
                    {
                        string billingSuitePath = productPath + this.GetBillingSuiteFileName();
                        // The stored text is trimmed before hashing; a folder without a billing
                        // file throws here, ending the loop with a logged false while files
                        // already rewritten stay rewritten.
                        var oldBillingSuiteContent = System.IO.File.ReadAllText(billingSuitePath, utf8NoBOM).Trim();
                        var oldBillingSuiteHash = MD5Helper.GetMD5String(oldBillingSuiteContent);

                        if (newBillingSuiteHash != oldBillingSuiteHash)
                        {
                            System.IO.File.WriteAllText(billingSuitePath, billSuiteContent, utf8NoBOM);
                            result = true;
                        }
                    }
                    #endregion
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, (Type)null);
                return false;
            }
        }

        /// <summary>
        /// 判断插件是否卸载
        /// </summary>
        /// <param name="productSetupPath"></param>
        /// <param name="productVersion"></param>
        /// <returns></returns>
        public virtual bool IsPluginUninstalled(string productSetupPath, string productVersion)
        {
            // Checks installed copies, not the package: true as soon as the client-path file or
            // the billing file is missing at its mapped location.
            string clientPath;
            string billingSuitePath;
            if (productSetupPath.Contains("Maya"))
            {
                // Same mapping as GetSetupFileInfos; for the MAYA plugin, C:\Apps\Maya2018\ gives
                // C:\Apps\Maya2018\bin\plug-ins\ClientSetupPath.ini.
                clientPath = productSetupPath.Substring(0, productSetupPath.Length - 1) + @"\bin" + this.GetClientSetupPathFileName();
                billingSuitePath = productSetupPath.Substring(0, productSetupPath.Length - 1) + @"\bin" + this.GetBillingSuiteFileName();
                if (!File.Exists(clientPath) || !File.Exists(billingSuitePath))
                    return true;
                else return false;
            }
            else
            {
                clientPath = productSetupPath.Substring(0, productSetupPath.Length - 1) + this.GetClientSetupPathFileName();
                billingSuitePath = productSetupPath.Substring(0, productSetupPath.Length - 1) + this.GetBillingSuiteFileName();
                if (!File.Exists(clientPath) || !File.Exists(billingSuitePath))
                    return true;
                else return false;

            }

        }
        #endregion
    }
}

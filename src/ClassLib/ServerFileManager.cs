/*
 * Wraps platform HTTP endpoints for browsing and managing server folders, files and projects, all
 * as static methods. GetSubFoldersAndFiles posts a path and parses the folder names and file rows
 * of the reply into ExplorerInfo items. Depending on the path, it also refreshes the project-name
 * map in CustomerInfo.pcnList or the download flags in CustomerInfo.ProjectCanDownLoad that deeper
 * listings read. The rename, delete, move, copy, cut, compress, decompress, create-folder and
 * project calls each post one request and return true only when the reply is exactly True.
 * GetProjectNamesbyCodes and GetProjectCodesbyNames return an empty dictionary when their request
 * throws.
 */
using System;
using System.Collections.Generic;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
    public class ServerFileManager
    {
        /// <summary>
        /// 根据路径获取该路径下的子目录
        /// </summary>
        public static List<ExplorerInfo> GetSubFoldersAndFiles(string path)
        {
            List<ExplorerInfo> eiList = new List<ExplorerInfo>();
            try
            {
                // Listing, cut, compression and decompression use the PYTHONURL base; the other
                // calls here use PLATFORMURL.
                string url = CONSTANT.PYTHONURL + CONSTANT.GET_SUBFOLDERS_FILES;
                // Slashes are trimmed from both ends, so "/working/u/" is sent as working/u.
                string postData = "serverPath=" + path.Trim('/');
                string returnStr = RestfulHelper.PostData(url, postData, 0, 0);//调用平台API
                Newtonsoft.Json.Linq.JObject jobjInfo = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(returnStr);
                string filesJson = jobjInfo["files"].ToString().Trim('"');
                string foldersJson = jobjInfo["folders"].ToString().Trim('"');
                // The two reply fields are parsed a second time: files into a DataTable whose
                // Name, modifyTime and size columns are read below, and folders into a list of
                // names.
                System.Data.DataTable dtFileInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Data.DataTable>(filesJson);
                List<string> folderNames = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(foldersJson);

                //当前平台账号的working路径，根据文件夹的查询进度条 guidnames。文件管理窗口第一次加载时查询
                if ("working/" + CustomerInfo.UserInfo.AccountName == path.Trim('/'))
                {
                    CustomerInfo.pcnList = new Dictionary<string, string>();
                    // The freshly created dictionary is replaced at once by the lookup result,
                    // which is empty if the lookup failed.
                    CustomerInfo.pcnList = GetProjectNamesbyCodes("\"" + string.Join("\",\"", folderNames.ToArray()) + "\"");
                }

                //页面显示中文名称，和guidname相对应。服务器中存储的是guidname
                if (path.Trim('/').Split('/').Length == 4 && path.Trim('/').Split('/')[3] == "Output")
                {
                    if (folderNames != null && folderNames.Count > 0)
                    {
                        GetCanDownLoad(folderNames);
                    }
                }
                foreach (string file in folderNames)
                {
                    ExplorerInfo ei = new ExplorerInfo();
                    // Location appends the name and a slash to path as given, so path should
                    // already end with '/'; working/u/ plus p1 gives working/u/p1/.
                    ei.Location = path + file + "/";
                    ei.Type = EiType.Folder;
                    ei.Icon = "/CaldeRia;component/Images/mfolder.png";
                    ei.Name = file.Trim();                   
                    ei.ShowName = file.Trim();
                    ei.ModificationTime = "";
                    ei.FileSize = -1;
                    ei.Status = -1;
                    // Flags are only read for folders listed one level deeper, e.g.
                    // a/b/c/Output/x, and a name with no cached flag defaults to downloadable.
                    if (path.Trim('/').Split('/').Length == 5 && path.Trim('/').Split('/')[3] == "Output" )
                    {
                        if(CustomerInfo.ProjectCanDownLoad.ContainsKey(file))
                        {
                            ei.IsCanDownLoad = CustomerInfo.ProjectCanDownLoad[file];
                        }else 
                        {
                            ei.IsCanDownLoad = true;
                        }
                    }else 
                    {
                        ei.IsCanDownLoad = true;
                    }
                    ei.TransmissionType = TransmissionType.Completed;
                    eiList.Add(ei);
                }

                foreach (System.Data.DataRow dr in dtFileInfo.Rows)
                {
                    ExplorerInfo ei = new ExplorerInfo();
                    // DataRow lookup falls back to a case-insensitive column match, so "Name" and
                    // "name" read the same column.
                    ei.Location =  path + dr["Name"].ToString();
                    ei.Name = dr["name"].ToString().Trim();
                    ei.ShowName = dr["name"].ToString().Trim();
                    ei.Type = EiType.File;
                    ei.Icon = "/CaldeRia;component/Images/mfile.png";
                    ei.Status = -1;
                    ei.IsCanDownLoad = true;
                    ei.ModificationTime = dr["modifyTime"].ToString();
                    // A size that is not an integer string throws, and the whole listing fails.
                    ei.FileSize = Convert.ToInt64(dr["size"].ToString());
                    ei.TransmissionType = TransmissionType.Completed;
                    eiList.Add(ei);

                }
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller, so no partial list is returned.
                throw ex;
            }
            return eiList;
        }
        /// <summary>
        /// 通过guidname查询是否被渲染的状态 用于判断是否可下载状态
        /// </summary>
        private static void GetCanDownLoad(List<string> codes)
        {
            // Each query refreshes the cached flags of the codes it answers.
            Dictionary<string, bool> ProjectCanDownLoad = new Dictionary<string, bool>();
            // The shared cache is created on first use and then kept, so flags accumulate across
            // listings.
            if (CustomerInfo.ProjectCanDownLoad == null)
            {
                CustomerInfo.ProjectCanDownLoad = new Dictionary<string, bool>();
            }

            string url = CONSTANT.PLATFORMURL + CONSTANT.RA_MSPGET;
            // The body is built by hand: the codes are joined with "," inside quotes and the
            // template supplies the outer quotes, so a1 and b2 give "sceneNo":["a1","b2"].
            string postData = @"{""module"":""renderingService"",""action"":""getRequestDetail"",""sceneNo"":[""" + string.Join("\",\"", codes.ToArray()).TrimEnd('"').TrimEnd(',') + @"""],""condition"":""canDownload""}";
            string returnStr = RestfulHelper.PostJsonData(url, postData, 0, 0);//调用平台API 
            Newtonsoft.Json.Linq.JObject jobjInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(returnStr);
            // The data field holds JSON as escaped text, so its escaped quotes are restored and it
            // is parsed again.
            string dataInfo = jobjInfo["data"].ToString().Trim('"').Replace("\\\"", "\"");
            Newtonsoft.Json.Linq.JObject dataJObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(dataInfo);
            bool isSuccess = Convert.ToBoolean(dataJObj["status"].ToString());
            // When status is false, or the map is empty, no cached flag changes.
            if (isSuccess)
            {
                string codeDownLoad = dataJObj["requestCanDownloadMap"].ToString().Trim('"');
                if (!String.IsNullOrEmpty(codeDownLoad))
                {
                    ProjectCanDownLoad = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, bool>>(codeDownLoad);
                }
            }
            // Codes absent from the reply keep their previous flag.
            foreach (KeyValuePair<string, bool> item in ProjectCanDownLoad)
            {
                CustomerInfo.ProjectCanDownLoad[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// 重命名文件或者文件夹
        /// </summary>
        public static bool RenameFile(string originalPath,string targetPath)
        {

            // Only leading slashes are removed, e.g. /a/b.txt becomes a/b.txt; trailing ones stay.
            var o = new { originalPath = originalPath.TrimStart('/'), targetPath = targetPath.TrimStart('/') };           
            string returnStr = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.FTP_RENAME_FILE, Helper.ToJson(o), 0, 0);//调用平台API
            // The reply must be exactly True; any other text, including true in lower case,
            // returns false.
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除文件或者目录
        /// </summary>
        public static bool DeleteFiles(string path)
        {

             // Unlike RenameFile, this trims slashes from both ends.
             var o = new { serverPath = path.Trim('/') };          
             string returnStr = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_DELETEASSETS, Helper.ToJson(o), 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 移动文件或者目录
        /// </summary>
        public static bool MoveFiles(string originalPath, string targetPath)
        {

            string url = CONSTANT.PLATFORMURL + CONSTANT.FTP_MOVE_FILES;
            // Paths are URL-escaped, so an ampersand or equals sign in a path stays in its field.
            string postData = "originalPath=" + Uri.EscapeDataString(originalPath) + "&targetPath=" + Uri.EscapeDataString(targetPath);
            string returnStr = RestfulHelper.PostData(url, postData, 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 复制文件或者目录
        /// </summary>
        public static bool CopyFiles(string originalPath, string targetPath)
        {

            string url = CONSTANT.PLATFORMURL + CONSTANT.FTP_COPY_FILES;
            // Paths are escaped as in MoveFiles, e.g. a&b is sent as a%26b.
            string postData = "originalPath=" + Uri.EscapeDataString(originalPath) + "&targetPath=" + Uri.EscapeDataString(targetPath);
            string returnStr = RestfulHelper.PostData(url, postData, 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 创建文件夹
        /// </summary>
        public static bool CreateFolder(string path, string folderName)
        {

            string url = CONSTANT.PLATFORMURL + CONSTANT.FTP_CREATE_FOLDER;
            // path and folderName are joined with no separator, so path must end with '/';
            // working/u/ and new give working/u/new.
            string postData = "serverPath=" + path + folderName;
            string returnStr = RestfulHelper.PostData(url, postData, 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 通过guidname队列获取ProjectName 
        /// </summary>
        public static Dictionary<string, string> GetProjectNamesbyCodes(string jsonCodes)
        {
            Dictionary<string, string> projectNames = new Dictionary<string, string>();
            try
            {
                string url = CONSTANT.PLATFORMURL + CONSTANT.GET_PROJECT_NAME_CODES;
                // jsonCodes must already be quoted, comma-separated JSON strings because it is
                // inserted into the array unchanged.
                string postData = "{\"userSID\":\"" + CustomerInfo.UserInfo.AccountSID + "\",\"projectCodes\":[" + jsonCodes + "]}";
                string returnStr = RestfulHelper.PostJsonData(url, postData, 0, 0);//调用平台API
                // The reply must be a flat JSON object with string values; anything else throws
                // and is swallowed below.
                projectNames = Newtonsoft.Json.JsonConvert.DeserializeObject < Dictionary<string, string>>(returnStr);
            }
            catch (Exception)
            { }

            // Holds an empty dictionary when the request or parsing threw.
            return projectNames;
        }
        /// <summary>
        /// 通过ProjectName队列获取guidname 
        /// </summary>
        public static Dictionary<string, string> GetProjectCodesbyNames(string jsonNames)
        {
            string url = CONSTANT.PLATFORMURL + CONSTANT.GET_PROJECT_CODE_NAMES;
            // jsonNames is inserted into the array unchanged, so it must already be quoted,
            // comma-separated JSON strings.
            string postData = "{\"userSID\":\"" + CustomerInfo.UserInfo.AccountSID + "\",\"projectNames\":[" + jsonNames + "]}";
            Dictionary<string, string> projectCodes = new Dictionary<string, string>();
            try
            {
                string returnStr = RestfulHelper.PostJsonData(url, postData, 0, 0);//调用平台API
                projectCodes = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(returnStr);
            }
            catch (Exception)
            { }

            return projectCodes;
        }

        /// <summary>
        /// 剪切文件或者目录
        /// </summary>
        public static bool CutFiles(string originalPath, string targetPath)
        {

            string url = CONSTANT.PYTHONURL + CONSTANT.FTP_CUT_FILES;
            string postData = "originalPath=" + originalPath + "&targetPath=" + targetPath;
            string returnStr = RestfulHelper.PostData(url, postData, 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 压缩文件或者目录
        /// </summary>
        public static bool CompressionFile(string serverPath)
        {
            string url = CONSTANT.PYTHONURL + CONSTANT.FTP_COMPRESSION_FILE;
            string postData = "serverPath=" + serverPath;
            string returnStr = RestfulHelper.PostData(url, postData, 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 解压缩文件或者目录
        /// </summary>
        public static bool DecompressionFile(string serverPath)
        {
            string url = CONSTANT.PYTHONURL + CONSTANT.FTP_DECOMPRESSION_FILE;
            string postData = "serverPath=" + serverPath;
            string returnStr = RestfulHelper.PostData(url, postData, 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static bool DeleteProject(string guidCode)
        {       
            var o = new { projectCode = guidCode }; 
            string returnStr = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.FTP_DELETE_PROJECT, Helper.ToJson(o), 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 重命名文件夹
        /// </summary>
        public static bool RenameProject(string guidCode, string newName)
        {           

            var o = new { projectCode = guidCode, projectName = newName };
            string returnStr = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.FTP_REMANE_PROJECT, Helper.ToJson(o), 0, 0);//调用平台API
            if ("True" == returnStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

       
    }
}

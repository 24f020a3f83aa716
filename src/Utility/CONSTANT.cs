/*
 * Holds the client's shared settings as static fields of one class: bare file names,
 * page-dictionary keys, values read once from appSettings, host and FTP fields that start empty,
 * product lookup tables, and relative REST paths. None of the paths is a full URL; each needs a
 * host or prefix in front of it, and several carry a {0} placeholder for string.Format. All
 * initializers run once, in textual order, when the class is first touched. From then on, config
 * values and localized literals stay fixed unless a field that is not readonly is reassigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using CaldeRia.ClassLib;

namespace CaldeRia.Utility
{
    /// <summary>
    /// Fields without readonly (Lang, the host fields, WebHost, SERVERWEBHOST, the FTP settings,
    /// PLATFORMURL, PYTHONURL) can be reassigned by any code, so readers get the last value set.
    /// The readonly dictionaries and list keep their reference, but their contents can still be
    /// changed. If any initializer throws, every later access to CONSTANT throws
    /// TypeInitializationException. For example, Split throws when the MaxVersion or MayaVersion
    /// key is missing and the setting comes back null.
    /// </summary>
    public static class CONSTANT
    {
        /// <summary>
        /// This is the base folder of the application domain, not the process's current working
        /// directory, so paths built on it stay the same if the working directory changes.
        /// </summary>
        public static readonly string ROOTPATH = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// These file names, down to OPERATIONGUIDE_GLOBALFILENAME, are bare names with no
        /// directory or extension, so both have to be added where they are used. LOCAL and GLOBAL
        /// appear only in the field names and change nothing in the values.
        /// </summary>
        public static readonly string USERCLIENTTASKS_LOCALFILENAME = "UserClientTasks";
        public static readonly string LOGINUSERNAMES_GLOBALFILENAME = "LoginUserNames";
        public static readonly string CURRENTLOGINUSER_GLOBALFILENAME = "CurrLoginUser";
        public static readonly string USERLANGSETTINGS_GLOBALFILENAME = "UserLangSettings";
        public static readonly string CONFIGURATION_LOACALFILENAME = "UserConfig";
        public static readonly string LEFTMENU_GLOBALFILENAME = "LeftMenu";
        public static readonly string TOPMENU_GLOBALFILENAME = "TopMenu";
        public static readonly string INSTALLEDPLUGININFO_GLOBALFILENAME = "InsPluginInfo";
        public static readonly string OPERATIONGUIDE_GLOBALFILENAME = "OperationGuideInfo";
        /// <summary>
        /// ucRenderRequest页面的名称，在页面初始化的时候，将此做为Key存到模块级别字典中
        /// </summary>
        public static readonly string ucRenderRequest = "ucRenderRequest";
        /// <summary>
        /// ucMessage页面的名称，在页面初始化的时候，将此做为Key存到模块级别字典中
        /// </summary>
        public static readonly string ucMessage = "ucMessage";
        /// <summary>
        /// ucRenderTask页面的名称，在页面初始化的时候，将此做为Key存到模块级别字典中
        /// </summary>
        public static readonly string ucRenderTask = "ucRenderTask";

        /// <summary>
        /// Key strings whose values equal their own names. They are not REST paths, unlike
        /// READ_FLAG and MSG_TYPE further down, which end in the same words without the trailing S.
        /// </summary>
        public static readonly string MSG_TYPES = "MSG_TYPES";
        public static readonly string READ_FLAGS = "READ_FLAGS";

        /// <summary>
        /// 服务重定向URL，加载两个参数，第一个是重定向成功后服务器要跳转的页面，第二个是经过加密后的用户登录名Token
        /// </summary>
        public static readonly string SERVICEREDIRECTURL = "/pages/redirect.jsp?returnUrl={0}&token={1}";
        /// <summary>
        /// Read once from appSettings when the class initializes. The indexer returns null for a
        /// missing key, so these fields can be null, and later edits to the config file are not
        /// seen unless the fields are reassigned.
        /// </summary>
        public static string Lang = ConfigurationManager.AppSettings["Lang"];
        public static string INTERNETWEBHOST = ConfigurationManager.AppSettings["InternetWebHost"];
        public static string INTERNETSERVERLOGINHOST = ConfigurationManager.AppSettings["InternetServerLoginHost"];
        public static string INTRANETWEBHOST = ConfigurationManager.AppSettings["IntranetWebHost"];
        public static string INTRANETSERVERLOGINHOST = ConfigurationManager.AppSettings["IntranetServerLoginHost"];
        /// <summary>
        /// 远程服务端的注册URL，InternetServerRegisterURL = InternetServerLoginHost + SERVERREGISTRATIONURL
        /// </summary>
        public static readonly string SERVERREGISTRATIONURL = "/register.html";
        /// <summary>
        /// 远程服务端的忘记密码URL，InternetServerForgetPWDURL = InternetServerLoginHost + SERVERFORGETPASSWORDURL
        /// </summary>
        public static readonly string SERVERFORGETPASSWORDURL = "/getpwd.html";
        /// <summary>
        /// 远程服务器的登录URL
        /// </summary>
        public static readonly string SERVERLOGINURL = "/login.html";
        /// <summary>
        /// 远程服务器的默认文件
        /// </summary>
        public static string WebHost = string.Empty;
        /// <summary>
        /// 远程服务器的默认文件
        /// </summary>
        public static string SERVERWEBHOST = "/dalvemex-platform";
        /// <summary>
        /// 上传时到Asset目录的标识
        /// </summary>
        public static readonly string UPLOADTOASSETFOLDERFLAG = "{assetfolder}";
        /// <summary>
        /// Maya臃肿文件夹名称
        /// </summary>
        public static readonly string MAYAABUNDANTFLAG = "AbundantFolder";
        /// <summary>
        /// 需要解压的zip包标识
        /// </summary>
        public static readonly string NEEDUNZIPPACKAGE = "NeedUnzipPackage";
        /// <summary>
        /// 顶层任务中的输入文件夹的名称
        /// </summary>
        public static readonly string TOPPROJECTINPUTFOLDERNAME = "Input";
        /// <summary>
        /// 操作界面说明的页面
        /// </summary>
        public static readonly List<string> OPERATIONGUIDEPAGENAME = new List<string>() { "MainWindow", "ucPluginInstallation", "ucTransmissionTask" };

        /// <summary>
        /// 渲染产品的所有版本
        /// </summary>
        public static readonly Dictionary<string, List<string>> RENDERPRODUCTVERSIONDICT = 
        new Dictionary<string, List<string>> { 
            { "3DMAX", ConfigurationManager.AppSettings["MaxVersion"].Split(',').ToList() }, {"MAYA",ConfigurationManager.AppSettings["MayaVersion"].Split(',').ToList()}
        };
        /// <summary>
        /// 渲染产品进程名称字典
        /// </summary>
        public static readonly Dictionary<string, string> PROCESSNAMES =
        new Dictionary<string, string>() { 
            { "3DMAX", "3dsmax" }, {"MAYA","maya"}
        };
        /// <summary>
        /// 插件类型名称
        /// </summary>
        public static readonly Dictionary<string, string> PLUGINCLSTYPEDICT =
        new Dictionary<string, string>() { 
            { "3DMAX", "CaldeRia.ClassLib._3DMAXPlugin" }, {"MAYA","CaldeRia.ClassLib.MAYAPlugin"}
        };
        /// <summary>
        /// Values are localized once, during type initialization, through LangHelper.GetLiteral. A
        /// later language change does not update this dictionary, because it holds the resulting
        /// strings, not the literal keys. Only the codes "001" to "004" exist, so indexing with any
        /// other code throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> MENUPAGE =
        new Dictionary<string, string>() {
            { "001", LangHelper.GetLiteral("Content.ucMenu.L1") }, {"002", LangHelper.GetLiteral("Content.ucMenu.L2")},
            { "003", LangHelper.GetLiteral("Content.ucMenu.L3")},{"004", LangHelper.GetLiteral("Content.ucMenu.L4") }
        };
        /// <summary>
        /// Start empty and are not readonly, so they hold no usable host or login until some code
        /// assigns them.
        /// </summary>
        public static string FTPREMOTEHOST = string.Empty;
        public static string FTPUSERNAME = string.Empty;
        public static string FTPPASSWORD = string.Empty;
        /// <summary>
        /// 21 is the standard FTP control port. It is a plain int field, so it can be overwritten
        /// at run time.
        /// </summary>
        public static int FTPPORT = 21;
        /// <summary>
        /// 上传文件的远程路径
        /// </summary>
        public static readonly string FTPREMOTEPATH = "uploaded";
        /// <summary>
        /// 下载文件的远程路径
        /// </summary>
        public static readonly string FTPREMOTEDOWNLOADPATH = "download";
        /// <summary>
        /// Readonly text, not an enum value, so any comparison against it depends on the exact
        /// spelling and case.
        /// </summary>
        public static readonly string FTPMODE = "Passive";
        /// <summary>
        /// Both stay empty until assigned. Before then, appending a path to them yields just the
        /// path.
        /// </summary>
        public static string PLATFORMURL = string.Empty;
        public static string PYTHONURL = string.Empty;
        /// <summary>
        /// One GET path that names several system codes in a comma-separated list, including
        /// CURR_STATUS, which RA_GETTKSTATUS requests on its own. The value ends in a carriage
        /// return and line feed; these are part of the string and go with it wherever it is used.
        /// </summary>
        public static readonly string Test = "/dalvemex-ws/rest/system/CURR_STATUS,TASK_TYPE,SCENE_FLAG,REDER_TYPE,PIC_TYPE,RENDER,IS_VRPHOTON_RENDERING,VRPHOTON_SCALE\r\n";
        /// <summary>
        /// {0} is filled by string.Format. For example, string.Format(RA_GETTASKIMAGE, 15) gives
        /// "/dalvemex-ws/rest/task/getThumbnails/15", and RA_GETJOBIMAGE works the same way for the
        /// job resource.
        /// </summary>
        public static readonly string RA_GETTASKIMAGE = "/dalvemex-ws/rest/task/getThumbnails/{0}";        
        public static readonly string RA_GETJOBIMAGE = "/dalvemex-ws/rest/job/getThumbnails/{0}";
        /// <summary>
        /// Same path as RA_FindLevenDiscount. The two are separate fields, so editing one leaves
        /// the other unchanged.
        /// </summary>
        public static readonly string Get_Money = "/dalvemex-ws/rest/level/findLevenDiscount";
        public static readonly string RA_GETSPACE = "/dalvemex-ws/rest/user/getSpace";

        /// <summary>
        /// These paths have no "/dalvemex-ws" prefix. They are appended to a different base
        /// address, such as PLATFORMURL.
        /// </summary>
        public static readonly string pauseTask = "/rest/renderingService/pauseTask";
        /// <summary>
        /// Like pauseTask, these three start at /rest with no service segment.
        /// </summary>
        public static readonly string resumeTask = "/rest/renderingService/resumeTask";
        public static readonly string cancelTask = "/rest/renderingService/cancelTask";
        public static readonly string restartTask = "/rest/renderingService/restartTask";
        /// <summary>
        /// Unlike READ_FLAGS and MSG_TYPES above, these two are REST paths under
        /// /dalvemex-ws/rest/system.
        /// </summary>
        public static readonly string READ_FLAG = "/dalvemex-ws/rest/system/READ_FLAG";        
        public static readonly string MSG_TYPE = "/dalvemex-ws/rest/system/MSG_TYPE";

        /// <summary>
        /// Fetches the server-configured render REST prefix, which the RA_CONFIRMRENDER path is
        /// then appended to.
        /// </summary>
        public static readonly string RA_RENDERURLPREFIX = "/dalvemex-ws/rest/system/getSystemConfig/render.rest.url.prefix";
        public static readonly string RA_CONFIRMRENDER = "/rest/renderingService/confirmRender";
        public static readonly string RA_MSP = "/dalvemex-ws/rest/msp";
        public static readonly string RA_MSPGET = "/dalvemex-ws/rest/msp/get";
        public static readonly string RA_FindLevenDiscount = "/dalvemex-ws/rest/level/findLevenDiscount";
        /// <summary>
        /// RA_REQUESTJOB equals RA_FindJobByCriteria, and RA_REQUESTTASK equals RA_FindByCriteria.
        /// Each pair names one endpoint through two fields, so a change must be made in both.
        /// </summary>
        public static readonly string RA_REQUESTJOB = "/dalvemex-ws/rest/job/findByCriteria";        
        public static readonly string RA_REQUESTTASK = "/dalvemex-ws/rest/task/findByCriteria";
        /// <summary>
        /// {0} becomes a single path segment through string.Format, as with RA_ISCANSUBMIT below.
        /// </summary>
        public static readonly string RA_BILLINGOERATION = "/dalvemex-ws/rest/billingOperation/billingConfirm2/{0}";
        public static readonly string RA_DELETEREQUEST = "/dalvemex-ws/rest/request/deleteRequest";
        public static readonly string RA_Post_forceCompleteRequest = "/dalvemex-ws/rest/request/forceCompleteRequest";
        public static readonly string RA_FINDREQUEST = "/dalvemex-ws/rest/request/findlist";        
        public static readonly string RA_FindByCriteria = "/dalvemex-ws/rest/task/findByCriteria";
        public static readonly string RA_FindJobByCriteria = "/dalvemex-ws/rest/job/findByCriteria";
        public static readonly string RA_USERVERIFY = "/dalvemex-ws/rest/user/verify";
        /// <summary>
        /// Storage paths begin with /dalvemex-storage-ws rather than /dalvemex-ws. That first
        /// segment is the only thing in the value that separates the two groups.
        /// </summary>
        public static readonly string RA_GETDIFF = "/dalvemex-storage-ws/rest/filediff/getDiff";
        public static readonly string RA_processDirectly = "/dalvemex-storage-ws/rest/filediff/processDirectly";

        /// <summary>
        /// Three system lookups that differ only in the code at the end of the path.
        /// </summary>
        public static readonly string RA_GETTKSTATUS = "/dalvemex-ws/rest/system/CURR_STATUS";
        public static readonly string RA_GETSSTATUS = "/dalvemex-ws/rest/system/TASK_STATUS";
        public static readonly string RA_GETJOBSTATUS = "/dalvemex-ws/rest/system/JOB_STATUS";
        public static readonly string RA_FILEUPLOADED = "/dalvemex-storage-ws/rest/filediff/fileUploaded";
        public static readonly string RA_GETSCENENO = "/dalvemex-ws/rest/system/getMaxSid/SCENE_NO";
        public static readonly string RA_ISCANSUBMIT = "/dalvemex-ws/rest/balance/insertBalance/product/{0}";
        public static readonly string RA_UPDATESTATUS = "/dalvemex-storage-ws/rest/filediff/updateRequest";
        /// <summary>
        /// The ManualTrans paths share one resource and differ only in the final segment, whose
        /// letter case is kept exactly as written.
        /// </summary>
        public static readonly string RA_MTGETDIFF = "/dalvemex-storage-ws/rest/ManualTrans/beforeupload";
        public static readonly string RA_MTFILEUPLOADED = "/dalvemex-storage-ws/rest/ManualTrans/afterupload";
        public static readonly string RA_MTDOWNLOAD = "/dalvemex-storage-ws/rest/ManualTrans/download";
        public static readonly string RA_MTGETSTATUS = "/dalvemex-storage-ws/rest/ManualTrans/getstatus";
        public static readonly string RA_MTUPDATESTATUS = "/dalvemex-storage-ws/rest/ManualTrans/updateStatus";
        public static readonly string RA_MTMZCHECKFILENAME = "/dalvemex-storage-ws/rest/ManualTrans/checkFileName";
        public static readonly string RA_DELETEASSETS = "/dalvemex-storage-ws/rest/ManualTrans/delAsset";
        /// <summary>
        /// The trailing 01 is a fixed segment of the value, not a placeholder.
        /// </summary>
        public static readonly string RA_BILLING = "/dalvemex-ws/rest/order/find/01";
        public static readonly string RA_GETFILELIST = "/dalvemex-ws/rest/getOutputFileList";
        public static readonly string RA_GETPROGRESS = "/dalvemex-ws/rest/getProgressDetails";
        /// <summary>
        /// Whatever the field name says, the path requests getRequestDetail.
        /// </summary>
        public static readonly string GET_CAN_DOWNLOAD = "/dalvemex-ws/rest/getRequestDetail";
        public static readonly string RA_DELETESERVERFILE = "/dalvemex-storage-ws/rest/filediff/deleteServerFile";
        public static readonly string RA_EXECUTECOMMAND = "/dalvemex-storage-ws/rest/filediff/executeCommand";
        /// <summary>
        /// Two lookups in opposite directions between project names and project codes, under the
        /// same filemgr resource.
        /// </summary>
        public static readonly string GET_PROJECT_NAME_CODES = "/dalvemex-storage-ws/rest/filemgr/getProjectNamesbyCodes";
        public static readonly string GET_PROJECT_CODE_NAMES = "/dalvemex-storage-ws/rest/filemgr/getProjectCodesbyNames";


        /// <summary>
        /// 获取用户余额(End)
        /// </summary>
        public static readonly string GET_USER_BALANCE = "/dalvemex-ws/rest/account/balance";

        /// <summary>
        /// 获取用户消息
        /// </summary>
        public static readonly string GET_USER_MESSAGE = "/dalvemex-ws/rest/message/findMessageList";
        //更新消息
        public static readonly string POST_UPDATE_MESSAGE = "/dalvemex-ws/rest/message/updateMessages";
        //全部已读
        public static readonly string POST_UPDATE_ALL_MESSAGE = "/dalvemex-ws/rest/message/updateAllMessages";
        //回复消息
        public static readonly string POST_Reply_Message = "/dalvemex-ws/rest/message/addMessage";
        //获取消息总数和未读数
        public static readonly string GET_USER_MESSAGE_COUNT = "/dalvemex-ws/rest/message/getCountByCriteria";


        /// <summary>
        /// 媒体中心检测文件是否存在的接口
        /// </summary>
        public static readonly string IS_MEDIA_EXIST = "/dalvemex-storage-ws/rest/ManualTrans/isMediaExist";
        /// <summary>
        /// 媒体中心添加文件的接口
        /// </summary>
        public static readonly string ADD_INTO_MEDIA = "/dalvemex-storage-ws/rest/ManualTrans/addIntoMA";
        /// <summary>
        /// 检查空间是否足够
        /// </summary>
        public static readonly string CHEDK_SPACE_ENOUGH = "/dalvemex-storage-ws/rest/filemgr/getAvailableSpace";
        /// <summary>
        /// 获取计费任务的单价
        /// </summary>
        public static readonly string getBillingJobCpuAndUserLevelInfo = "/dalvemex-ws/rest/billingOperation/getBillingJobCpuAndUserLevelInfo";

        /// <summary>
        /// 传输-重构————获取子文件夹和子文件
        /// </summary>
        public static readonly string GET_SUBFOLDERS_FILES = "/filemgr/getSubFoldersAndFiles";
        /// <summary>
        /// 传输-重构————检查压缩包是否安全
        /// </summary>
        public static readonly string FTP_CHECK_ZIP = "/filemgr/checkZip";
        /// <summary>
        /// 传输-重构————复制文件或文件夹
        /// </summary>
        public static readonly string FTP_COPY_FILES = "/filemgr/copyFiles";
        /// <summary>
        /// 传输-重构————剪切文件或文件夹
        /// </summary>
        public static readonly string FTP_CUT_FILES = "/filemgr/cutFiles";
        /// <summary>
        /// 传输-重构————创建文件夹
        /// </summary>
        public static readonly string FTP_CREATE_FOLDER = "/filemgr/createFolder";
        /// <summary>
        /// 传输-重构————移动/复制文件至指定文件夹
        /// </summary>
        public static readonly string FTP_MOVE_FILES = "/filemgr/moveFiles";
        /// <summary>
        /// 传输-重构————递归删除文件夹下的文件
        /// </summary>
        public static readonly string FTP_DELETE_FILES = "/filemgr/deleteFiles";
        /// <summary>
        /// 传输-重构————单个文件重命名
        /// </summary>
        public static readonly string FTP_RENAME_FILE = "/dalvemex-storage-ws/rest/ManualTrans/renameFile";
        /// <summary>
        /// 传输-重构————解压zip到指定文件夹
        /// </summary>
        public static readonly string FTP_DECOMPRESSION_FILE = "/filemgr/decompressionFile";
        /// <summary>
        /// 传输-重构————压缩文件夹或文件
        /// </summary>
        public static readonly string FTP_COMPRESSION_FILE = "/filemgr/compressionFile";
        /// <summary>
        /// 传输-项目删除
        /// </summary>
        public static readonly string FTP_DELETE_PROJECT = "/dalvemex-storage-ws/rest/ManualTrans/delProject";
        /// <summary>
        /// 传输-项目重命名
        /// </summary>
        public static readonly string FTP_REMANE_PROJECT = "/dalvemex-storage-ws/rest/ManualTrans/renameProject";
        /// <summary>
        /// 传输-任务删除
        /// </summary>
        public static readonly string FTP_DELETE_TASK = "/dalvemex-storage-ws/rest/ManualTrans/delTask";
    }
}

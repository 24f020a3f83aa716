using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// Serialized as the XML element Task; IsAbnormal is excluded only from JSON, not from XML.
    /// </summary>
    [XmlRoot("Task")]
    public class TaskDesc
    {

        /// <summary>
        /// 是否是内网提交
        /// </summary>
        public string SubmitFromIntranet { get; set; }  // '0' 代表否，'1'代表是；

        /// <summary>
        /// 本地待提交的guid和ftp上存储的guid的映射
        /// </summary>
        public string MapGUID2FolderName { get; set; }

        /// <summary>
        /// 任务ID 
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 任务名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// normal CallBack， complicated CallBack
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 输入的素材路径，目前支持URL列表形式和平台文件列表格式
        /// </summary>
        public List<SourceFile> SourceFileList { get; set; }

        /// <summary>
        /// 任务的类型
        /// </summary>
        public String SlaveType { get; set; }

        /// <summary>
        ///是否将渲染的结果加入素材库。
        /// </summary>
        public bool AddIntoMLib { get; set; }

        /// <summary>
        /// 提交时间 
        /// </summary>
        public DateTime? SubmitTime { get; set; }

        /// <summary>
        /// 提交Maya的信息
        /// </summary>
        public AppInfo AppInfo { get; set; }

        /// <summary>
        /// 提交Maya的任务集合
        /// </summary>  
        public List<SubTaskItem> SubTaskList { get; set; }

        /// <summary>
        /// 直传文件地址集合,根据 CallBackFolder 判断是否需要回调回来
        /// </summary>
        public List<Asset> AssetFileList { get; set; }

        /// <summary>
        /// 任务完成后执行的操作
        /// </summary>
        public WhenTaskComplete WhenTaskComplete { get; set; }

        /// <summary>
        /// Extra task data with no comment; it is serialized like the other fields.
        /// </summary>
        public ExtendInfo ExtendInfo { get; set; }

        /// <summary>
        /// 参数异常
        /// </summary>
        [JsonIgnore] 
        public string IsAbnormal { get; set; }
    }

    /// <summary>
    /// 源文件
    /// </summary>
    public class SourceFile
    {
        /// <summary>
        /// 是否由Watcher回调 注意： 如果是Callback文件夹下的任务和资产，均为“是”， 不在注意范围内的任务和资产 为 否
        /// </summary>
        [XmlAttribute]
        public bool EmbedCallback { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        [XmlText]
        public string Path { get; set; }

    }
}

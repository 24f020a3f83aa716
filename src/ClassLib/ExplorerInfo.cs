/*
 * Holds one node of a file-explorer tree for data binding: each ExplorerInfo carries a path,
 * names, modification time, size, type, icons, status and UI flags, and lists its subfolders and
 * its files as nested ExplorerInfo objects in two separate observable collections. Every property
 * setter stores the value and then calls NotifyPropertyChanged with that property's name, so bound
 * views refresh on each assignment. Clone copies a node through a JSON round trip.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.ComponentModel;
using CaldeRia.ClassLib;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand; no setter compares the old and new values, so
    /// assigning an unchanged value still raises PropertyChanged.
    /// </summary>
    public class ExplorerInfo : INotifyPropertyChanged
    {

        #region 事件通知
        /// <summary>
        /// 通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 事件通知
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so this check avoids a
            // NullReferenceException when properties are set on a node that no view is bound to.
            if (PropertyChanged != null)
            {
                // The sender is this node, so a handler shared by many nodes can tell which one
                // changed; the name passed must match the property name exactly for bindings to
                // pick it up.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 深克隆
        /// </summary>
        public ExplorerInfo Clone()
        {
            // Serializes the whole node, child collections included, with Helper.ToJson; the copy
            // is read back from this text, so a member reaches the clone only if it survives that
            // JSON round trip.
            string jsonData = Helper.ToJson(this);
            return Helper.JsonToObject<ExplorerInfo>(jsonData);
        }

        #endregion

        /// <summary>
        /// Creates both child collections empty so code can add children right away without null
        /// checks; the FolderChildren and FileChildren setters can later swap them for other
        /// collections.
        /// </summary>
        public ExplorerInfo()
        {
            this.folderChildren = new ObservableCollection<ExplorerInfo>();
            this.fileChildren = new ObservableCollection<ExplorerInfo>();
        }

        /// <summary>
        /// 文件(件)夹的路径
        /// </summary>
        private string location;
        
        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
                // The string literal must stay equal to the property name, here and in every
                // setter below; renaming a property without changing its string breaks
                // notification for that binding.
                NotifyPropertyChanged("Location");
            }
        }


        /// <summary>
        /// 文件(件)夹的名字
        /// </summary>
        private string name;
      
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// 文件(件)夹的显示名
        /// </summary>
        private string showName;

        public string ShowName
        {
            get
            {
                return showName;
            }
            set
            {
                showName = value;
                NotifyPropertyChanged("ShowName");
            }
        }
        /// <summary>
        /// 文件(件)夹最近修改的时间
        /// </summary>
        private string modificationTime;
        
        public string ModificationTime
        {
            get
            {
                return modificationTime;
            }
            set
            {
                modificationTime = value;
                NotifyPropertyChanged("ModificationTime");
            }
        }
        /// <summary>
        /// 文件(件)夹大小
        /// </summary>
        private long fileSize;
        
        public long FileSize
        {
            get
            {
                return fileSize;
            }
            set
            {
                fileSize = value;
                NotifyPropertyChanged("FileSize");
            }
        }
        /// <summary>
        /// 文件(件)夹的类型，即是文件还是文件夹
        /// </summary>
        private EiType type;
       
        public EiType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// 文件(件)夹对应的icon名
        /// </summary>
        private string icon;
        
        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
                NotifyPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// 文件(件)夹的小的Icon图标
        /// </summary>
        private Icon smallIcon;
        
        /// <summary>
        /// SmallIcon holds a System.Drawing.Icon object while Icon holds only a name string; each
        /// is set on its own and neither setter updates the other.
        /// </summary>
        public Icon SmallIcon
        {
            get
            {
                return smallIcon;
            }
            set
            {
                smallIcon = value;
                NotifyPropertyChanged("SmallIcon");
            }
        }
        /// <summary>
        /// 文件(件)夹的状态， done ，loading  等
        /// </summary>
        private decimal status;
        
        /// <summary>
        /// Status is a decimal rather than an enum; nothing in this class limits its range or ties
        /// it to other properties.
        /// </summary>
        public decimal Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        /// <summary>
        /// 是否是系统文件夹
        /// </summary>
        private FolderType folderType;
        
        public FolderType FolderType
        {
            get
            {
                return folderType;
            }
            set
            {
                folderType = value;
                NotifyPropertyChanged("FolderType");
            }
        }

        /// <summary>
        /// 是否展开文件夹
        /// </summary>
        private bool isExpanded;
        
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// 是否选中项
        /// </summary>
        private bool isSelectedItem;
        
        public bool IsSelectedItem
        {
            get
            {
                return isSelectedItem;
            }
            set
            {
                isSelectedItem = value;
                NotifyPropertyChanged("IsSelectedItem");
            }
        }

        private TransmissionType transmissionType;
        /// <summary>
        /// 本地上传下载类型
        /// </summary>
        public TransmissionType TransmissionType
        {
            get
            {
                return transmissionType;
            }
            set
            {
                transmissionType = value;
                NotifyPropertyChanged("TransmissionType");
            }
        }
        private bool isCanDownLoad;
        /// <summary>
        /// 是否成功查询到源文件，查询到了则将其赋值为true，才能下载
        /// </summary>
        public bool IsCanDownLoad
        {
            get
            {
                return isCanDownLoad;
            }
            // Only the flag is stored here; nothing in this class checks it before a download, so
            // callers must read it themselves.
            set
            {
                isCanDownLoad = value;
                NotifyPropertyChanged("IsCanDownLoad");
            }
        }



        /// <summary>
        /// 父目录包含的文件夹
        /// </summary>
        private ObservableCollection<ExplorerInfo> folderChildren;
        
        public ObservableCollection<ExplorerInfo> FolderChildren
        {
            get
            {
                return folderChildren;
            }
            // Replacing the whole collection raises FolderChildren so views rebind to the new
            // list; adding or removing items in the existing collection is reported by
            // ObservableCollection itself instead.
            set
            {
                folderChildren = value;
                NotifyPropertyChanged("FolderChildren");
            }
        }

        /// <summary>
        /// 父目录包含的文件
        /// </summary>
        private ObservableCollection<ExplorerInfo> fileChildren;
        
        public ObservableCollection<ExplorerInfo> FileChildren
        {
            get
            {
                return fileChildren;
            }
            // As with FolderChildren, the setter accepts null, so code that walks the tree should
            // expect either child list to be null after an assignment.
            set
            {
                fileChildren = value;
                NotifyPropertyChanged("FileChildren");
            }
        }
    }
}

/*
 * Runs the client's background work as endless polling loops over shared static state in
 * CustomerInfo, so each loop needs a thread of its own. DoPluginTask turns TaskDesc.xml folders
 * under PluginTasks into ClientTask entries. A task whose assets carry MAYAABUNDANTFLAG is parked
 * in MayaAbundants with a Pretreatment placeholder until MayaAbundantPreprocess zips those assets
 * and rewrites its XML; a later scan then adds the real entry. DoTask walks every ClientTask under
 * the list's lock and moves each one along its status chain, calling platform endpoints and
 * polling MD5, zip, upload and download jobs. DoPluginBillingSuiteUpdate checks installed plugins
 * once a minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Threading;
using CaldeRia.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CaldeRia.Controls;
using CaldeRia.Content;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// Has no fields of its own. Every loop here reads and writes CustomerInfo.ClientTasks,
    /// CustomerInfo.MayaAbundants or CustomerInfo.InstalledPluginInfos, and dialogs are mostly
    /// raised through Application.Current.Dispatcher.Invoke, which blocks the calling thread until
    /// the delegate has run.
    /// </summary>
    public static class ScheduleTasks
    {
        /// <summary>
        /// Scans the PluginTasks folder every five seconds and turns each subfolder holding a
        /// TaskDesc.xml into a ClientTask, deleting the folder once it is handled. Any exception,
        /// including one from a missing PluginTasks folder, ends the current pass and is logged,
        /// and the scan starts again after the sleep. A folder whose handling failed midway is
        /// therefore read again next time.
        /// </summary>
        public static void DoPluginTask()
        {
            while (true)
            { 
                try
                {
                    //遍历任务xml配置文件目录,生成客户端任务并添加到任务列表
                    string[] taskDirs = Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory + @"\PluginTasks");
                    foreach (string taskDir in taskDirs)
                    {
                        // Only folders that contain TaskDesc.xml are taken. A folder without the
                        // file is left untouched and checked again on every pass.
                        if (File.Exists(taskDir + @"\TaskDesc.xml"))
                        {
                            //maya预处理任务特殊处理
                            if (CustomerInfo.MayaAbundants.ContainsKey(taskDir.Substring(taskDir.LastIndexOf('\\') + 1)))
                                continue;
                            // Reached only when the folder name, the text after its last
                            // backslash, is not a key in MayaAbundants. The keys are task IDs
                            // added below, so a folder whose name equals its task ID is skipped
                            // here until MayaAbundantPreprocess removes that key.
                            TaskDesc taskDesc = Helper.XmlFileToObject<TaskDesc>(taskDir + @"\TaskDesc.xml");
                            // An XML that deserializes to null leaves the folder on disk, so it is
                            // retried on every pass rather than deleted.
                            if (taskDesc == null)
                                continue;
                            // On the intranet host, a task marked SubmitFromIntranet "true" skips
                            // the flagged-asset check and goes straight to the normal path below.
                            // Every other task, on any host, is checked for assets whose
                            // ExProperty is MAYAABUNDANTFLAG.
                            if (CONSTANT.WebHost == CONSTANT.INTRANETWEBHOST)
                            {
                                if (taskDesc.SubmitFromIntranet != "true")
                                {
                                    // One flagged asset is enough to route the whole task to
                                    // preprocessing instead of adding it as a normal task.
                                    if (taskDesc.AssetFileList.FirstOrDefault(a => a.ExProperty == CONSTANT.MAYAABUNDANTFLAG) != null)
                                    {
                                        // The task list is the lock that DoTask holds for its
                                        // pass, so no task is added in the middle of one.
                                        lock (CustomerInfo.ClientTasks)
                                        {
                                            // The ID is added only once, so a repeated read does
                                            // not throw on a duplicate key. The TaskDesc stored
                                            // here is the object MayaAbundantPreprocess later zips
                                            // and writes back.
                                            if (!CustomerInfo.MayaAbundants.ContainsKey(taskDesc.ID))
                                                CustomerInfo.MayaAbundants.Add(taskDesc.ID, taskDesc);
                                            // The placeholder carries no TaskDesc and sits in
                                            // Pretreatment, a status DoTask leaves as it is, so it
                                            // only stands in for the task until the real entry
                                            // below replaces it.
                                            ClientTask newTaskClient = new ClientTask()
                                            {
                                                TaskName = taskDesc.Name,
                                                TaskCode = taskDesc.ID,
                                                Username = CustomerInfo.UserInfo.UserName,
                                                CreateTime = DateTime.Now,
                                                CompleteTime = null,
                                                CurrStatus = enumTaskStatus.Pretreatment,
                                                IsCompleted = false,
                                                ErrorMsg = string.Empty,
                                                TaskDetailInfo = new TaskDetail(),
                                                SubmitType = SubmitType.Plugin,
                                                TransferType = TransferStatus.Upload,
                                                IsFirstUpload = true
                                            };
                                            LogHelper.WriteLog(string.Format("处理了一条预处理任务,TaskName:{0},TaskCode:{1}", newTaskClient.TaskName, newTaskClient.TaskCode));
                                            CustomerInfo.ClientTasks.Add(newTaskClient);
                                        }
                                        // Skipping Directory.Delete keeps the folder on disk, so
                                        // the scan reads it again once its name is no longer a
                                        // MayaAbundants key.
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // Same routing as the intranet branch above, applied to every task
                                // when the web host is not the intranet one.
                                if (taskDesc.AssetFileList.FirstOrDefault(a => a.ExProperty == CONSTANT.MAYAABUNDANTFLAG) != null)
                                {
                                    lock (CustomerInfo.ClientTasks)
                                    {
                                        if (!CustomerInfo.MayaAbundants.ContainsKey(taskDesc.ID))
                                            CustomerInfo.MayaAbundants.Add(taskDesc.ID, taskDesc);
                                        ClientTask newTaskClient = new ClientTask()
                                        {
                                            TaskName = taskDesc.Name,
                                            TaskCode = taskDesc.ID,
                                            Username = CustomerInfo.UserInfo.UserName,
                                            CreateTime = DateTime.Now,
                                            CompleteTime = null,
                                            CurrStatus = enumTaskStatus.Pretreatment,
                                            IsCompleted = false,
                                            ErrorMsg = string.Empty,
                                            TaskDetailInfo = new TaskDetail(),
                                            SubmitType = SubmitType.Plugin,
                                            TransferType = TransferStatus.Upload,
                                            IsFirstUpload = true
                                        };
                                        LogHelper.WriteLog(string.Format("处理了一条预处理任务,TaskName:{0},TaskCode:{1}", newTaskClient.TaskName, newTaskClient.TaskCode));
                                        CustomerInfo.ClientTasks.Add(newTaskClient);
                                    }
                                    continue;
                                }
                            }
                            // Reaching here means the task has no flagged asset left, so any
                            // Pretreatment placeholder with the same code is dropped first.
                            // Without this, the code check on the next line would find the
                            // placeholder and the real task would never be added.
                            ClientTask existTaskClient = CustomerInfo.ClientTasks.Find(ct => ct.TaskCode == taskDesc.ID && ct.CurrStatus == enumTaskStatus.Pretreatment);
                            if (existTaskClient != null)
                            {
                                CustomerInfo.ClientTasks.Remove(existTaskClient);
                            }
                            // A task whose code is already in the list is ignored, yet its folder
                            // is still deleted below. A second XML carrying a known ID is
                            // therefore discarded.
                            if (taskDesc != null && CustomerInfo.ClientTasks.FirstOrDefault(ct => ct.TaskCode == taskDesc.ID) == null)
                            {
                                // Defaults to adding; only a task with the same name already in
                                // the list triggers the question below.
                                bool IsAddTask = true;
                                if (CustomerInfo.ClientTasks.Exists(ct => 
                                ct.TaskName == taskDesc.Name))
                                {
                                    // Dispatcher.Invoke blocks this thread until the dialog
                                    // closes, so IsAddTask already holds the answer when it is
                                    // read. Only Yes keeps the task; No and Cancel both drop it.
                                    // For example, an existing task named "A" and a new XML also
                                    // named "A" with a different ID makes the user choose.
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => 
                                    {
                                        if (MessageBoxResult.Yes == CustomMessageBox.Show("已存在同名任务，是否继续？", "消息", MessageBoxButton.YesNoCancel))
                                        { 
                                            IsAddTask = true; 
                                        }
                                        else
                                        {
                                            IsAddTask = false; 
                                        }
                                    }));
                                }

                                if (IsAddTask)
                                {
                                    // ExtendInfo is created when the XML lacks one so the account
                                    // fields can be filled. DoTask later writes SceneNo into this
                                    // same object, so it must exist by then.
                                    if (taskDesc.ExtendInfo == null)
                                        taskDesc.ExtendInfo = new ExtendInfo();
                                    taskDesc.ExtendInfo.UserSID = CustomerInfo.UserInfo.AccountSID;
                                    taskDesc.ExtendInfo.UserName = CustomerInfo.UserInfo.AccountName;
                                    // IsSpaceNotEnough is reset to false whatever the XML held.
                                    taskDesc.ExtendInfo.IsSpaceNotEnough = false;
                                    // The entry starts in Init with IsManualSuspend false, which
                                    // is where DoTask's plugin chain begins. IsFirstUpload is
                                    // true, and DoTask copies it onto the UploadJob when the
                                    // upload starts.
                                    lock (CustomerInfo.ClientTasks)
                                    {
                                        //taskDesc.Name是从xml里面读取出来的
                                        ClientTask newTaskClient = new ClientTask()
                                        {
                                            TaskName = taskDesc.Name,
                                            TaskCode = taskDesc.ID,
                                            Username = CustomerInfo.UserInfo.UserName,
                                            CreateTime = DateTime.Now,
                                            CompleteTime = null,
                                            CurrStatus = enumTaskStatus.Init,
                                            IsManualSuspend = false,
                                            IsCompleted = false,
                                            ErrorMsg = string.Empty,
                                            TaskDetailInfo = new TaskDetail(),
                                            TaskDesc = taskDesc,
                                            SubmitType = SubmitType.Plugin,
                                            TransferType = TransferStatus.Upload,
                                            IsFirstUpload = true
                                        };
                                        LogHelper.WriteLog(string.Format("处理了一条新任务,TaskName:{0},TaskCode:{1}", newTaskClient.TaskName, newTaskClient.TaskCode));
                                        CustomerInfo.ClientTasks.Add(newTaskClient);
                                    }
                                }
                                else 
                                {
                                    // A declined task is removed with its folder below, so the
                                    // choice cannot be revisited.
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                    {
                                        CustomMessageBox.Show("消息", "您已经放弃名为\""+taskDesc.Name+"\"的任务！");
                                    }));
                                }
                            }

                            // Runs for added, declined and already-known tasks alike. Only the
                            // flagged-asset and null-XML cases above leave the folder on disk.
                            Directory.Delete(taskDir, true);
                        }
                    }
                }
                catch (Exception ex)
                { 
                    // One failing folder ends the pass for every folder after it in this listing;
                    // all of them are retried after the sleep.
                    LogHelper.WriteLog(ex, "读取插件生成XML出现错误！");
                }

                // The sleep is outside the try, so even a pass that throws waits five seconds
                // before scanning again.
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Every ten seconds, walks ClientTasks under its lock and runs at most one status branch
        /// per task per pass. Plugin tasks go Init, MD5Generating, Zipping, Zipped, Uploading,
        /// Uploaded, Completed, and an optional hidden download task follows DownloadInit,
        /// Downloading, Downloaded. Manual tasks follow their own upload or download chains. A step
        /// that throws is caught per task, so one broken task does not stop the rest.
        /// </summary>
        public static void DoTask()
        {
            while (true)
            {
                try
                {
                    //遍历任务列表进行任务提交
                    lock (CustomerInfo.ClientTasks)
                    { 
                        // An index loop is used so steps can remove the current task and add new
                        // ones during the pass. Count is read on each test, so a task added
                        // mid-pass is handled later in the same pass, and each removal is paired
                        // with i-- so the next task is not skipped. Example: removing index 2 of
                        // 5, then i-- gives 1, and the loop's i++ returns to 2, which now holds
                        // the old index 3.
                        for (int i = 0; i < CustomerInfo.ClientTasks.Count; i++)
                        {
                            ClientTask task = CustomerInfo.ClientTasks[i];
                            try
                            {
                                // A task suspended without the manual flag, such as after a
                                // timeout in the catch below, is resumed here on the next pass.
                                // One with IsManualSuspend set stays as it is.
                                if (!task.IsManualSuspend)
                                    task.Resume();
                                if (task.SubmitType == SubmitType.Plugin)//插件提交
                                {
                                    //预处理
                                    if (task.CurrStatus == enumTaskStatus.Init)
                                    {
                                        // Calls are logged only while the task is not suspended,
                                        // so a suspended task repeating this step adds no log
                                        // lines.
                                        if (task.IsSuspend == false)
                                        {
                                            LogHelper.WriteLog("开始调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_ISCANSUBMIT + "，参数：" + task.TaskDesc.SlaveType);
                                        }
                                        // SlaveType has '?' characters trimmed from both ends
                                        // before being put into the RA_ISCANSUBMIT URL format, and
                                        // the body is empty. The reply must be a JSON object with
                                        // a status field; anything else throws in the cast or the
                                        // indexer and goes to the per-task catch.
                                        string Ret = RestfulHelper.PostJsonData(string.Format(CONSTANT.PLATFORMURL + CONSTANT.RA_ISCANSUBMIT,task.TaskDesc.SlaveType.Trim('?')), "");
                                        if (task.IsSuspend == false)
                                        {
                                            LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_ISCANSUBMIT + "结束，返回：" + Ret);
                                        }
                                        JObject jd = (JObject)JsonConvert.DeserializeObject(Ret);
                                        string status = jd["status"].ToString().Trim('"');
                                        // Any status but "success" blocks the task. The first
                                        // time, the task is flagged manual-suspended, the user is
                                        // told and the task is removed with i-- to keep the index
                                        // on the next task. A task already flagged just skips the
                                        // rest of the step.
                                        if (status != "success")//屏蔽提交
                                        {
                                            if (!task.IsManualSuspend)
                                            {
                                                task.IsManualSuspend = true;
                                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                {
                                                    MessageWindow.Show("消息",  "帐号或产品余额不足，" + task.TaskName + "任务已停止！");
                                                }));
                                                CustomerInfo.ClientTasks.Remove(task);
                                                i--;
                                            }
                                            continue;
                                        }
                                        // Passing the check clears a manual flag left from an
                                        // earlier blocked check.
                                        task.IsManualSuspend = false;

                                        //如果提交方式为内网，则跳过空间检测，这条操作放到解析任务过程中进行
                                        if (CONSTANT.WebHost == CONSTANT.INTRANETWEBHOST)
                                        {
                                            if (task.TaskDesc.SubmitFromIntranet == "true")
                                            {
                                                LogHelper.WriteLog("跳过空间验证！");
                                            }
                                            else
                                            {
                                                //先获取空间大小
                                                Int64 size = task.TaskDesc.AssetFileList.Sum(e => { if (!e.IsMissing) return new System.IO.FileInfo(e.Path).Length; else return 0; });
                                                // The size is the byte length of every asset not
                                                // marked IsMissing, read from disk with FileInfo, so
                                                // a listed file that is gone throws into the catch.
                                                // Example: 3,145,728 bytes gives 3,145,728 / 1024 /
                                                // 1024 = 3 MB, sent as a string together with
                                                // AccountName.
                                                double sizeMB = double.Parse(size.ToString()) / 1024 / 1024;
                                                Dictionary<string, string> spaceRequest = new Dictionary<string, string>()
                                                {{"AccountName",CustomerInfo.UserInfo.AccountName},{"size",sizeMB.ToString()}};
                                                if (task.IsSuspend == false)
                                                {
                                                    LogHelper.WriteLog("开始调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.CHEDK_SPACE_ENOUGH + "，参数：" + Helper.ToJson(spaceRequest));
                                                }
                                                // The request body is the JSON of the two-entry
                                                // dictionary, with both values as strings.
                                                string spaceReply = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.CHEDK_SPACE_ENOUGH, Helper.ToJson(spaceRequest));
                                                if (task.IsSuspend == false)
                                                {
                                                    LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.CHEDK_SPACE_ENOUGH + "结束，返回：" + spaceReply);
                                                }
                                                jd = (JObject)JsonConvert.DeserializeObject(spaceReply);
                                                // The result field is read as text. A '-' anywhere
                                                // marks a shortfall, and the number without its
                                                // minus is the missing amount shown in MB; any
                                                // result without '-' counts as enough space.
                                                string spaceSize = jd["result"].ToString().Trim('"');
                                                if (spaceSize.IndexOf('-') != -1)
                                                {
                                                    if (!task.IsManualSuspend)
                                                    {
                                                        spaceSize = spaceSize.Replace("-", "");
                                                        task.IsManualSuspend = true;
                                                        // Invoke runs synchronously, so the removal and the
                                                        // i-- inside the delegate are done on the UI thread
                                                        // before this thread reaches continue. Example: a
                                                        // result of "-12.5" becomes "12.5" and is shown as
                                                        // 12.50; text that does not parse is shown as
                                                        // received, minus signs removed.
                                                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                        {
                                                            double missingSize = 0d;
                                                            if (double.TryParse(spaceSize, out missingSize))
                                                                CustomMessageBox.Show("消息", "剩余空间不足，还差 " + missingSize.ToString("0.00") + "MB 空间才能继续执行此任务,请联系客服！");
                                                            else
                                                                CustomMessageBox.Show("消息", "剩余空间不足，还差 " + spaceSize + "MB 空间才能继续执行此任务,请联系客服！");
                                                            CustomerInfo.ClientTasks.Remove(task);
                                                            i--;
                                                        }));
                                                    }
                                                    continue;
                                                }
                                                task.IsManualSuspend = false;
                                            }
                                        }
                                        else
                                        {
                                            //先获取空间大小
                                            Int64 size = task.TaskDesc.AssetFileList.Sum(e => { if (!e.IsMissing) return new System.IO.FileInfo(e.Path).Length; else return 0; });
                                            // Same space check as the intranet branch, used for
                                            // every task when the web host is not the intranet
                                            // one.
                                            double sizeMB = double.Parse(size.ToString()) / 1024 / 1024;
                                            Dictionary<string, string> spaceRequest = new Dictionary<string, string>()
                                            {{"AccountName",CustomerInfo.UserInfo.AccountName},{"size",sizeMB.ToString()}};
                                            if (task.IsSuspend == false)
                                            {
                                                LogHelper.WriteLog("开始调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.CHEDK_SPACE_ENOUGH + "，参数：" + Helper.ToJson(spaceRequest));
                                            }
                                            string spaceReply = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.CHEDK_SPACE_ENOUGH, Helper.ToJson(spaceRequest));
                                            if (task.IsSuspend == false)
                                            {
                                                LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.CHEDK_SPACE_ENOUGH + "结束，返回：" + spaceReply);
                                            }
                                            jd = (JObject)JsonConvert.DeserializeObject(spaceReply);
                                            string spaceSize = jd["result"].ToString().Trim('"');
                                            if (spaceSize.IndexOf('-') != -1)
                                            {
                                                if (!task.IsManualSuspend)
                                                {
                                                    spaceSize = spaceSize.Replace("-", "");
                                                    task.IsManualSuspend = true;
                                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                    {
                                                        double missingSize = 0d;
                                                        if (double.TryParse(spaceSize, out missingSize))
                                                            CustomMessageBox.Show("消息", "剩余空间不足，还差 " + missingSize.ToString("0.00") + "MB 空间才能继续执行此任务,请联系客服！");
                                                        else
                                                            CustomMessageBox.Show("消息", "剩余空间不足，还差 " + spaceSize + "MB 空间才能继续执行此任务,请联系客服！");
                                                        CustomerInfo.ClientTasks.Remove(task);
                                                        i--;
                                                    }));
                                                }
                                                continue;
                                            }
                                            task.IsManualSuspend = false;
                                        }
                                        // RA_GETSCENENO is fetched with GET and only its id field
                                        // is read; a null reply or a missing id throws, which the
                                        // catch turns into Abnormal. The id becomes
                                        // ExtendInfo.SceneNo, which the Uploading step needs to be
                                        // non-empty before it reports the finished upload.
                                        string responseData = RestfulHelper.GetData(CONSTANT.PLATFORMURL + CONSTANT.RA_GETSCENENO, "");
                                        var tSceneNo = JsonConvert.DeserializeAnonymousType(responseData, new { id = "" });
                                        if (tSceneNo == null || tSceneNo.id == null)
                                        {
                                            throw new Exception(string.Format("访问服务器接口{0}出错", CONSTANT.PLATFORMURL + CONSTANT.RA_GETSCENENO));
                                        }
                                        task.TaskDesc.ExtendInfo.SceneNo = tSceneNo.id;
                                        task.TransferType = TransferStatus.Upload;
                                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                        {
                                            MessageWindow.Show("消息", "您启动了一个插件任务：" + task.TaskName);
                                        }));
                                        //提交完成更改任务状态,跳转至下一步
                                        //如果提交方式为内网则更改任务状态不一样并且直接调用RA_processDirectly陆续触发存储技术服务
                                        if (CONSTANT.WebHost == CONSTANT.INTRANETWEBHOST)
                                        {
                                            // Intranet submissions skip hashing, zipping and
                                            // uploading: the whole TaskDesc is posted to
                                            // RA_processDirectly and the task jumps straight to
                                            // Uploaded. Here a non-empty reply means success and
                                            // an empty one means Abnormal, the opposite of
                                            // RA_FILEUPLOADED below, where an empty reply is
                                            // success.
                                            if (task.TaskDesc.SubmitFromIntranet == "true")
                                            {
                                                LogHelper.WriteLog("开始调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_processDirectly+"，参数："+Helper.ToJson(task.TaskDesc));
                                                String CommitResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_processDirectly, Helper.ToJson(task.TaskDesc));
                                                LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_processDirectly + "结束，返回：" + CommitResult);
                                                if (CommitResult != "")
                                                {
                                                    task.CurrStatus = enumTaskStatus.Uploaded;
                                                }
                                                else
                                                {
                                                    task.CurrStatus = enumTaskStatus.Abnormal;
                                                }
                                            }
                                            else
                                            {
                                                // Every other task starts an MD5Job over its asset
                                                // list without waiting for it; later passes poll it
                                                // in the MD5Generating branch.
                                                task.MD5Job = new MD5Job(task.TaskDesc.AssetFileList);
                                                task.MD5Job.DoJobAsync();
                                                task.CurrStatus = enumTaskStatus.MD5Generating;
                                            }
                                        }
                                        else
                                        {
                                            task.MD5Job = new MD5Job(task.TaskDesc.AssetFileList);
                                            task.MD5Job.DoJobAsync();
                                            task.CurrStatus = enumTaskStatus.MD5Generating;
                                        }
                                        LogHelper.WriteLog("task.CurrStatus:" + task.CurrStatus.ToString());
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.MD5Generating)
                                    {
                                        // Each pass logs and reads the progress. Nothing advances
                                        // until MD5Job.IsCompleted turns true, so the task can
                                        // stay here for many passes.
                                        LogHelper.WriteLog("MD5 Start");

                                        decimal progress = task.MD5Job.GetProgress();

                                        LogHelper.WriteLog("progress:"+ progress);
                                        LogHelper.WriteLog("MD5 iscompleted"+task.MD5Job.IsCompleted);

                                        if (task.MD5Job.IsCompleted)
                                        {
                                            // CreateTime is reset to the pass that saw hashing
                                            // finish.
                                            task.CreateTime = DateTime.Now;
                                            LogHelper.WriteLog("开始调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_GETDIFF + "，参数：" + Helper.ToJson(task.TaskDesc));
                                            // RA_GETDIFF receives the hashed TaskDesc and answers
                                            // with the server's version of it; an empty reply
                                            // marks the task Abnormal. Only assets the reply marks
                                            // neither IsExist nor IsMissing go into the zip list.
                                            String serverTSJson = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_GETDIFF, Helper.ToJson(task.TaskDesc));
                                            LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_GETDIFF + "结束，返回：" + serverTSJson);
                                            if (serverTSJson != "")
                                            {
                                                //如果需要上传
                                                TaskDesc serverTS = Helper.JsonToObject<TaskDesc>(serverTSJson);
                                                // From here task.TaskDesc is the server's copy, so
                                                // later steps, such as the AutoDownload check and
                                                // SubTaskList, read the values the server sent.
                                                task.TaskDesc = serverTS;
                                                List<ZipFileFolderStru> fileFolders = new List<ZipFileFolderStru>();
                                                (from a in task.TaskDesc.AssetFileList where (!a.IsExist && !a.IsMissing) select a).ToList().ForEach(a =>
                                                {
                                                    fileFolders.Add(new ZipFileFolderStru()
                                                    {
                                                        FilePath = a.Path,
                                                        Folder = a.Folder
                                                    });
                                                });
                                                // Each report to RA_UPDATESTATUS must return exactly
                                                // the text "Update Sccuess", compared with that
                                                // spelling. Any other reply is logged and thrown, so
                                                // the status does not move and the catch marks the
                                                // task Abnormal unless the message is the timeout
                                                // one.
                                                StatusModel model = new StatusModel(task.TaskCode, Convert.ToInt32(enumTaskStatus2.UploadingZipFlie));
                                                string Ret = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS, Helper.ToJson(model));
                                                if (Ret != "Update Sccuess")
                                                {
                                                    LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS + "出错，参数：" + Helper.ToJson(model), "RA_UPDATESTATUS");
                                                    throw new Exception(string.Format("访问服务器接口{0}出错", CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS));
                                                }
                                                //添加已经提交任务的场景名称进入全局数组
                                                if (CustomerInfo.pcnList != null)
                                                {
                                                    // pcnList maps TaskCode to TaskName. ContainsKey
                                                    // stops a repeat of this step from adding the same
                                                    // key twice.
                                                    if (!(CustomerInfo.pcnList.ContainsKey(task.TaskCode)))
                                                    {
                                                        CustomerInfo.pcnList.Add(task.TaskCode, task.TaskName);
                                                    }
                                                }
                                                LogHelper.WriteLog("开始打包" + DateTime.Now.ToString());
                                                // The zip is built from the filtered list under the
                                                // task code. The Zipped step uploads by that same
                                                // code, and the check after the upload looks for
                                                // uploaded/<TaskCode>.zip.
                                                task.ZipJob = new ZipJob(fileFolders, task.TaskCode);
                                                task.ZipJob.DoJobAsync();
                                                task.CurrStatus = enumTaskStatus.Zipping;
                                            }
                                            else
                                            {
                                                task.CurrStatus = enumTaskStatus.Abnormal;
                                            }
                                            // ErrorMsg is cleared after this step whether or not
                                            // hashing had finished.
                                            task.ErrorMsg = "";
                                        }
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Zipping)
                                    {
                                        // Progress is copied onto the job each pass. Only a
                                        // finished zip reports ComplteZipSubmit and moves to
                                        // Zipped, so the upload starts on the following pass at
                                        // the earliest.
                                        task.ZipJob.Progress = task.ZipJob.GetProgress();
                                        if (task.ZipJob.IsCompleted)
                                        {
                                            StatusModel model = new StatusModel(task.TaskCode, Convert.ToInt32(enumTaskStatus2.ComplteZipSubmit));
                                            string Ret = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS, Helper.ToJson(model));
                                            if (Ret != "Update Sccuess")
                                            {
                                                LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS + "出错，参数：" + Helper.ToJson(model), "RA_UPDATESTATUS");
                                                throw new Exception(string.Format("访问服务器接口{0}出错", CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS));
                                            }
                                            task.CurrStatus = enumTaskStatus.Zipped;
                                        }
                                        task.ErrorMsg = "";
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Zipped)
                                    {
                                        LogHelper.WriteLog("打包完毕" + DateTime.Now.ToString());
                                        // The UploadingZipFlieServer report is sent before the
                                        // upload starts; if it fails, the task never reaches
                                        // Uploading.
                                        StatusModel model = new StatusModel(task.TaskCode, Convert.ToInt32(enumTaskStatus2.UploadingZipFlieServer));
                                        string Ret = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS, Helper.ToJson(model));
                                        if (Ret != "Update Sccuess")
                                        {
                                            LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS + "出错，参数：" + Helper.ToJson(model), "RA_UPDATESTATUS");
                                            throw new Exception(string.Format("访问服务器接口{0}出错", CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS));
                                        }
                                        //开始上传                           
                                        task.UploadJob = new UploadJob(task.TaskCode);
                                        // The UploadJob is identified by the task code alone, plus
                                        // the IsFirstUpload flag carried by the ClientTask.
                                        task.UploadJob.IsFirstUpload = task.IsFirstUpload;
                                        task.UploadJob.DoJobAsync();
                                        task.CurrStatus = enumTaskStatus.Uploading;
                                        // IsCompleted is cleared because the Uploading step reads
                                        // job progress only while it is false.
                                        task.IsCompleted = false;

                                        //保存本地任务
                                        if (CustomerInfo.UserInfo != null)
                                            UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                        task.ErrorMsg = "";
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Uploading)
                                    {
                                        // tempProgress stays 0 when the task is already
                                        // IsCompleted; the stored job progress alone then decides
                                        // the completion check below.
                                        decimal tempProgress = 0;
                                        if (!task.IsCompleted)
                                        {
                                            tempProgress = task.UploadJob.GetProgress();
                                            // Upload progress is only raised, never lowered, so a
                                            // job reporting a smaller figure after a resume keeps
                                            // its best one: 0.6 followed by 0.4 leaves 0.6.
                                            if (tempProgress > task.UploadJob.Progress)
                                                task.UploadJob.Progress = tempProgress;
                                            task.UploadJob.InstantMessaging = task.UploadJob.GetInstantMessaging();
                                            // A job that suspended itself suspends the task too,
                                            // unless it already is. IsManualSuspend is not set, so
                                            // the top of a later pass resumes the task.
                                            if (task.UploadJob.IsSuspended && !task.IsSuspend)
                                            {
                                                task.Suspend();
                                            }
                                        }
                                        LogHelper.WriteLog("task.UploadJob.IsCompleted:" + task.UploadJob.IsCompleted);
                                        // The step needs both a stored progress of at least 1 and
                                        // IsCompleted. The zip is then confirmed at PYTHONURL +
                                        // FTP_CHECK_ZIP with a form body such as
                                        // "fileName=uploaded/abc.zip" for task code abc, and only
                                        // the exact reply "True" counts.
                                        if (task.UploadJob.Progress >= 1 && task.UploadJob.IsCompleted)
                                        {
                                            string fileName = "fileName=uploaded/" + task.TaskCode+".zip";
                                            string responseData = RestfulHelper.PostData(CONSTANT.PYTHONURL + CONSTANT.FTP_CHECK_ZIP, fileName);
                                            if (responseData == "True")
                                            {
                                                StatusModel model = new StatusModel(task.TaskCode, Convert.ToInt32(enumTaskStatus2.SeverRenderFile));
                                                string Ret = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS, Helper.ToJson(model));
                                                if (Ret != "Update Sccuess")
                                                {
                                                    LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS + "出错，参数：" + Helper.ToJson(model), "RA_UPDATESTATUS");
                                                    throw new Exception(string.Format("访问服务器接口{0}出错", CONSTANT.PLATFORMURL + CONSTANT.RA_UPDATESTATUS));
                                                }
                                                // With an empty SceneNo the task stays in Uploading,
                                                // so the zip check and the SeverRenderFile report
                                                // are sent again on every pass.
                                                if (task.TaskDesc.ExtendInfo.SceneNo != null && task.TaskDesc.ExtendInfo.SceneNo != "")
                                                {
                                                    LogHelper.WriteLog("开始调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_FILEUPLOADED + "，参数：" + Helper.ToJson(task.TaskDesc));
                                                    Ret = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_FILEUPLOADED, Helper.ToJson(task.TaskDesc));
                                                    LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_FILEUPLOADED + "结束，返回：" + Ret);
                                                    // RA_FILEUPLOADED signals success with an empty
                                                    // reply; any text is treated as an error and thrown.
                                                    if (Ret != "")
                                                    {
                                                        LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_FILEUPLOADED + "出错，参数：" + Helper.ToJson(task.TaskDesc), "RA_FILEUPLOADED");
                                                        throw new Exception(string.Format("访问服务器接口{0}出错", CONSTANT.PLATFORMURL + CONSTANT.RA_FILEUPLOADED));
                                                    }
                                                    //更改任务状态,跳转至下一步 
                                                    task.CurrStatus = enumTaskStatus.Uploaded;
                                                }
                                            }
                                            else
                                            {
                                                // A missing or damaged zip marks the task Abnormal
                                                // and throws. The catch then also sets
                                                // IsManualSuspend, so the task is not resumed.
                                                task.CurrStatus = enumTaskStatus.Abnormal;
                                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                {
                                                    MessageWindow.Show("消息","上传失败，压缩包损坏或不存在,请重新提交！");
                                                }));
                                                throw new Exception(string.Format("压缩包{0}损坏或不存在！", task.TaskCode + ".zip"));
                                            }
                                        }
                                        task.ErrorMsg = "";
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Uploaded)
                                    {
                                        // Uploaded is handled in a single pass: the task becomes
                                        // Completed and is saved to the local task file before the
                                        // optional download is queued.
                                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                        {
                                            MessageWindow.Show("消息", task.TaskName + "任务上传完毕,在\"渲染场景\"中可查看渲染进度！");
                                        }));
                                        //更改任务状态,跳转至下一步
                                        task.CurrStatus = enumTaskStatus.Completed;
                                        // Setting IsCompleted here also stops the Completed branch
                                        // from stamping CompleteTime again on later passes.
                                        task.IsCompleted = true;
                                        task.CompleteTime = DateTime.Now;
                                        task.ErrorMsg = "";

                                        //保存本地任务
                                        if (CustomerInfo.UserInfo != null)
                                            UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                        LogHelper.WriteLog(string.Format("task.TaskDesc.WhenTaskComplete.AutoDownload:{0}", task.TaskDesc.WhenTaskComplete.AutoDownload));
                                        // AutoDownload adds a second, hidden ClientTask for the
                                        // download. It gets a fresh Guid as TaskCode, keeps the
                                        // upload's code as OldTaskCode and shares the same
                                        // TaskDesc object. Its DownloadJob starts at once against
                                        // "working/<AccountName>" with the upload code.
                                        if (task.TaskDesc.WhenTaskComplete.AutoDownload)
                                        {
                                            // This thread already holds the lock for the whole
                                            // pass, and taking it again is allowed. The added task
                                            // is reached later in the same pass because the loop
                                            // rereads Count.
                                            lock (CustomerInfo.ClientTasks)
                                            {
                                                ClientTask downloadTask = new ClientTask()
                                                {
                                                    TaskName = task.TaskDesc.Name,
                                                    TaskCode = Guid.NewGuid().ToString(),
                                                    OldTaskCode = task.TaskCode,
                                                    Username = CustomerInfo.UserInfo.UserName,
                                                    CreateTime = DateTime.Now,
                                                    CompleteTime = null,
                                                    CurrStatus = enumTaskStatus.DownloadInit,
                                                    IsCompleted = false,
                                                    ErrorMsg = string.Empty,
                                                    TaskDetailInfo = new TaskDetail(),
                                                    TaskDesc = task.TaskDesc,
                                                    SubmitType = SubmitType.Plugin,
                                                    TransferType = TransferStatus.Download,
                                                    IsVisible = false
                                                };
                                                LogHelper.WriteLog(string.Format("处理了一条新回传任务,TaskName:{0},TaskCode:{1}", downloadTask.TaskName, downloadTask.TaskCode));

                                                string serverPath = "working/" + CustomerInfo.UserInfo.AccountName;
                                                downloadTask.DownloadJob = new DownloadJob(task.TaskCode, serverPath, downloadTask.TaskDesc.SubTaskList);
                                                //开始下载
                                                downloadTask.DownloadJob.DoJobAsync();

                                                CustomerInfo.ClientTasks.Add(downloadTask);
                                            }
                                        }
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.DownloadInit)
                                    {
                                        // DownloadInit waits until the job's message, split on
                                        // commas, has at least five fields. Field 4 equal to "-1"
                                        // marks the task Abnormal with a failure notice; a
                                        // non-empty field 3 makes the task visible, moves it to
                                        // Downloading and saves. Example: "a,b,c,,0" changes
                                        // nothing yet, while "a,b,c,d,0" moves on. If both hold,
                                        // Downloading, set second, is the status that stays.
                                        decimal tempProgress = task.DownloadJob.GetProgress();
                                        string msg = task.DownloadJob.GetInstantMessaging();
                                        if (msg.Split(',') != null && msg.Split(',').Length > 4)
                                        {
                                            if (msg.Split(',')[4] == "-1")
                                            {
                                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                {
                                                    task.CurrStatus = enumTaskStatus.Abnormal;
                                                    MessageWindow.Show("消息", task.TaskName + "任务渲染失败！");
                                                }));
                                            }
                                            if (msg.Split(',')[3] != "")
                                            {
                                                task.IsVisible = true;
                                                task.CurrStatus = enumTaskStatus.Downloading;
                                                //保存本地任务
                                                if (CustomerInfo.UserInfo != null)
                                                    UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                            }
                                        }

                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Downloading)
                                    {
                                        // While the task is not IsCompleted, each pass refreshes
                                        // the progress and the message. A "-1" in field 4 marks
                                        // the task Abnormal, though the completion check below
                                        // still runs in the same pass.
                                        LogHelper.WriteLog("task.IsCompleted Start:" + task.IsCompleted);
                                        if (!task.IsCompleted)
                                        {
                                            decimal tempProgress = task.DownloadJob.GetProgress();
                                            string msg = task.DownloadJob.GetInstantMessaging();
                                            if (msg.Split(',') != null && msg.Split(',').Length > 4)
                                            {
                                                if (msg.Split(',')[4] == "-1")
                                                {
                                                    task.CurrStatus = enumTaskStatus.Abnormal;
                                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                    {
                                                        MessageWindow.Show("消息",task.TaskName + "任务渲染失败！");
                                                    }));
                                                }
                                                task.DownloadJob.InstantMessaging = msg;
                                                if (msg.Split(',')[3] != task.DownloadJob.InstantMessaging.Split(',')[3])
                                                {
                                                    tempProgress = 0;
                                                }
                                            }
                                            // Download progress is copied whenever it differs, so
                                            // unlike upload progress it can go down.
                                            if (tempProgress != task.DownloadJob.Progress)
                                                task.DownloadJob.Progress = tempProgress;
                                            // A job that suspended itself suspends the task;
                                            // IsManualSuspend stays false, so the top of a later
                                            // pass resumes it.
                                            if (task.DownloadJob.IsSuspended && !task.IsSuspend)
                                            {
                                                task.Suspend();
                                            }
                                        }
                                        LogHelper.WriteLog("task.IsCompleted End:" + task.IsCompleted);
                                        LogHelper.WriteLog("task.DownloadJob.Progress:" + task.DownloadJob.Progress);
                                        LogHelper.WriteLog("task.DownloadJob.IsCompleted:" + task.DownloadJob.IsCompleted);
                                        // Completion copies the job's completFile list into
                                        // DownLoadList. The cast needs the job to be a
                                        // DownloadJob, which is the type the Uploaded step and
                                        // ResetDownLoad create for plugin tasks.
                                        if (task.DownloadJob.IsCompleted )
                                        {
                                            task.DownLoadList = new List<string>(((DownloadJob)task.DownloadJob).completFile.ToArray());
                                            task.CurrStatus = enumTaskStatus.Downloaded;
                                        }

                                        task.ErrorMsg = "";
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Downloaded)
                                    {
                                        //更改任务状态,跳转至下一步
                                        task.CurrStatus = enumTaskStatus.Completed;
                                        // Downloaded finishes in one pass: Completed, the
                                        // timestamp, a local save, then the notice.
                                        task.IsCompleted = true;
                                        task.CompleteTime = DateTime.Now;
                                        task.ErrorMsg = "";

                                        //保存本地任务
                                        if (CustomerInfo.UserInfo != null)
                                            UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                        {
                                            MessageWindow.Show("消息",task.TaskName + "任务下载完毕，请到传输列表中查看下载文件！");
                                        }));
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Completed)
                                    {
                                        // Completed tasks stay in the list and are visited every
                                        // pass; only a visit that finds IsCompleted false stamps
                                        // it and CompleteTime.
                                        if (!task.IsCompleted)
                                        {
                                            task.IsCompleted = true;
                                            task.CompleteTime = DateTime.Now;
                                        }

                                        task.ErrorMsg = "";
                                    }
                                    else if (task.CurrStatus == enumTaskStatus.Pretreatment)
                                    {
                                        // Pretreatment placeholders are left as they are until
                                        // DoPluginTask removes them.
                                        task.CurrStatus = enumTaskStatus.Pretreatment;
                                    }
                                    else
                                    {
                                        // Any status not handled above, Abnormal included, is set
                                        // to Abnormal, so a failed plugin task stays there.
                                        task.CurrStatus = enumTaskStatus.Abnormal;
                                    }
                                }
                                else if (task.SubmitType == SubmitType.Manual)//手动提交
                                { 
                                    if (task.TransferType == TransferStatus.Upload)
                                    {
                                        // Manual uploads work from ManualUploadTask instead of
                                        // TaskDesc and take sizes from each asset's Size field
                                        // rather than from disk. On a shortfall they stop the task
                                        // with Suspend() instead of IsManualSuspend.
                                        if (task.CurrStatus == enumTaskStatus.Init)
                                        {
                                            //先获取空间大小
                                            Int64 size = task.ManualUploadTask.AssetFileList.Sum(e => e.Size);
                                            double sizeMB = double.Parse(size.ToString()) / 1024 / 1024;
                                            Dictionary<string, string> spaceRequest = new Dictionary<string, string>() { { "AccountName", CustomerInfo.UserInfo.AccountName }, { "size", sizeMB.ToString() } };
                                            string spaceReply = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.CHEDK_SPACE_ENOUGH, Helper.ToJson(spaceRequest));
                                            JObject jd = (JObject)JsonConvert.DeserializeObject(spaceReply);
                                            string spaceSize = jd["result"].ToString().Trim('"');
                                            if (spaceSize.IndexOf('-') != -1)
                                            {
                                                // A shortfall is acted on only while the task is not
                                                // suspended: the task is suspended, removed with i--
                                                // inside the synchronous Invoke, and the user is
                                                // told the missing MB. A task that is already
                                                // suspended just skips the step.
                                                if (!task.IsSuspend)
                                                {
                                                    spaceSize = spaceSize.Replace("-", "");
                                                    task.Suspend();
                                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                    {
                                                        CustomerInfo.ClientTasks.Remove(task);
                                                        i--;
                                                        double missingSize = 0d;
                                                        if (double.TryParse(spaceSize, out missingSize))
                                                            CustomMessageBox.Show("消息", "剩余空间不足，还差 " + missingSize.ToString("0.00") + "MB 空间才能继续执行此任务,请联系客服！");
                                                        else
                                                            CustomMessageBox.Show("消息", "剩余空间不足，还差 " + spaceSize + "MB 空间才能继续执行此任务,请联系客服！");
                                                    }));
                                                }
                                                continue;
                                            }
                                            // With enough space, hashing starts in the background
                                            // and a start notice is shown; the MD5Generating
                                            // branch polls it.
                                            task.MD5Job = new MD5Job(task.ManualUploadTask.AssetFileList);
                                            task.MD5Job.DoJobAsync();
                                            task.CurrStatus = enumTaskStatus.MD5Generating;
                                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                            {
                                                MessageWindow.Show("消息",  "您启动了一个手动上传任务");
                                            }));
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.MD5Generating)
                                        {
                                            decimal progress = task.MD5Job.GetProgress();
                                            if (task.MD5Job.IsCompleted)
                                            {
                                                task.CreateTime = DateTime.Now;
                                                LogHelper.WriteLog("开始调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETDIFF + "，参数：" + Helper.ToJson(task.ManualUploadTask));
                                                // RA_MTGETDIFF returns the server's
                                                // ManualUploadTask, which replaces the local one;
                                                // ExtendInfo.IsSpaceNotEnough being true throws, and
                                                // the catch marks the task Abnormal. Every asset not
                                                // marked IsExist is zipped, with no IsMissing filter
                                                // unlike the plugin chain.
                                                String serverTSJson = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETDIFF, Helper.ToJson(task.ManualUploadTask));
                                                LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETDIFF + "结束，返回：" + serverTSJson);
                                                ManualUploadTask serverTS = Helper.JsonToObject<ManualUploadTask>(serverTSJson);
                                                if (serverTS.ExtendInfo.IsSpaceNotEnough)
                                                    throw new Exception("用户服务器空间不足，请清理空间以便传输");
                                                task.ManualUploadTask = serverTS;
                                                List<string> fileFolders = (from a in task.ManualUploadTask.AssetFileList where (!a.IsExist) select a.Path).ToList();
                                                if (CustomerInfo.pcnList != null)
                                                {
                                                    if (!(CustomerInfo.pcnList.ContainsKey(task.TaskCode)))
                                                    {
                                                        CustomerInfo.pcnList.Add(task.TaskCode, task.ManualUploadTask.Name);
                                                    }
                                                }
                                                LogHelper.WriteLog("开始打包" + DateTime.Now.ToString());
                                                // The manual ZipJob also receives true,
                                                // ZipRootPath.Path, IsUploadFolder and whether Name
                                                // is non-empty; how those change the archive is
                                                // decided inside ZipJob.
                                                task.ZipJob = new ZipJob(fileFolders, task.TaskCode, true, task.ManualUploadTask.ZipRootPath.Path, task.ManualUploadTask.IsUploadFolder, task.ManualUploadTask.Name.Length > 0);
                                                task.ZipJob.DoJobAsync();
                                                task.CurrStatus = enumTaskStatus.Zipping;
                                            }
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Zipping)
                                        {
                                            // Unlike the plugin chain, finishing the zip sends no
                                            // status report to the server.
                                            task.ZipJob.Progress = task.ZipJob.GetProgress();
                                            if (task.ZipJob.IsCompleted)
                                            {
                                                LogHelper.WriteLog("结束打包" + DateTime.Now.ToString());
                                                task.CurrStatus = enumTaskStatus.Zipped;
                                            }
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Zipped)
                                        {
                                            LogHelper.WriteLog("上传开始" + DateTime.Now.ToString() +" "+ task.IsFirstUpload);
                                            //开始上传                           
                                            task.UploadJob = new UploadJob(task.TaskCode);
                                            task.UploadJob.IsFirstUpload = task.IsFirstUpload;
                                            task.UploadJob.DoJobAsync();
                                            task.CurrStatus = enumTaskStatus.Uploading;

                                            //保存本地任务
                                            if (CustomerInfo.UserInfo != null)
                                                UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Uploading)
                                        {
                                            // Same progress rule as the plugin Uploading step: the
                                            // stored value only rises, and a job-side suspension
                                            // suspends the task.
                                            decimal tempProgress = 0;
                                            if (!task.IsCompleted)
                                            {
                                                tempProgress = task.UploadJob.GetProgress();
                                                if (tempProgress > task.UploadJob.Progress)
                                                    task.UploadJob.Progress = tempProgress;
                                                task.UploadJob.InstantMessaging = task.UploadJob.GetInstantMessaging();
                                                if (task.UploadJob.IsSuspended)
                                                {
                                                    task.Suspend();
                                                }
                                            }

                                            // After the zip check passes, the ManualUploadTask is
                                            // posted to RA_MTFILEUPLOADED, where an empty reply
                                            // means success. A failed check marks the task
                                            // Abnormal and throws, as in the plugin chain.
                                            if (task.UploadJob.Progress >= 1 && task.UploadJob.IsCompleted)
                                            {
                                                string fileName = "fileName=uploaded/" + task.TaskCode + ".zip";
                                                string responseData = RestfulHelper.PostData(CONSTANT.PYTHONURL + CONSTANT.FTP_CHECK_ZIP, fileName);
                                                if (responseData == "True")
                                                {
                                                    string Ret = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MTFILEUPLOADED, Helper.ToJson(task.ManualUploadTask));
                                                    if (Ret != "") {
                                                        LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_MTFILEUPLOADED + "出错，参数：" + Helper.ToJson(task.ManualUploadTask), "RA_MTFILEUPLOADED");
                                                        throw new Exception(string.Format("访问服务器接口{0}出错", CONSTANT.PLATFORMURL + CONSTANT.RA_MTFILEUPLOADED));
                                                    }
                                                    LogHelper.WriteLog("上传完成" + DateTime.Now.ToString());
                                                    task.CurrStatus = enumTaskStatus.Uploaded;
                                                }
                                                else
                                                {
                                                    task.CurrStatus = enumTaskStatus.Abnormal;
                                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                    {
                                                        MessageWindow.Show("消息","上传失败，压缩包损坏或不存在,请重新提交！");
                                                    }));
                                                    throw new Exception(string.Format("压缩包{0}损坏或不存在！", task.TaskCode + ".zip"));
                                                }
                                            }
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Uploaded)
                                        {
                                            // Uploaded only hands over to Arranging, where the
                                            // server's processing is polled on later passes.
                                            task.CurrStatus = enumTaskStatus.Arranging;
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Arranging)
                                        {
                                            // Polls RA_MTGETSTATUS with the task code each pass.
                                            // The enum values are turned into integer text with
                                            // Convert.ToInt32 and ToString, so the reply must
                                            // carry the number, not the name. ManualUploadSuccess
                                            // completes the task, UnZipException throws, and any
                                            // other status or an empty reply leaves it in
                                            // Arranging.
                                            StatusModel model = new StatusModel(task.TaskCode);
                                            string responseData = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETSTATUS, Helper.ToJson(model));
                                            if (responseData != "")
                                            {
                                                var jsonResult = JsonConvert.DeserializeAnonymousType(responseData, new { status = "" });
                                                if (jsonResult.status == Convert.ToInt32(enumTaskStatus2.ManualUploadSuccess).ToString())
                                                {
                                                    task.CurrStatus = enumTaskStatus.Completed;
                                                    task.IsCompleted = true;
                                                    task.CompleteTime = DateTime.Now;
                                                    //保存本地任务
                                                    if (CustomerInfo.UserInfo != null)
                                                        UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                    {  
                                                        MessageWindow.Show("消息", "手动上传任务执行完毕！");
                                                    }));
                                                }
                                                if (jsonResult.status == Convert.ToInt32(enumTaskStatus2.UnZipException).ToString())
                                                {
                                                    throw new Exception("服务器解压缩出错，接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETSTATUS + "，参数" + Helper.ToJson(model) + ",返回：" + jsonResult);
                                                }
                                            }
                                        }
                                    }
                                    else if (task.TransferType == TransferStatus.Download)
                                    {
                                        // Init posts ManualDownloadTask to RA_MTDOWNLOAD. Only an
                                        // empty reply moves to Arranging; any other reply leaves
                                        // Init, so the request and the start notice are repeated
                                        // on the next pass.
                                        if (task.CurrStatus == enumTaskStatus.Init)
                                        {
                                            //告诉服务器开始打包
                                            String serverTSJson = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MTDOWNLOAD, Helper.ToJson(task.ManualDownloadTask));
                                            if (serverTSJson == "") task.CurrStatus = enumTaskStatus.Arranging;
                                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                            {
                                                MessageWindow.Show("消息", "您启动了一个手动下载任务" );
                                            }));
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Arranging)
                                        {
                                            //轮询服务器打包状态
                                            StatusModel model = new StatusModel(task.TaskCode);
                                            // Download readiness is polled on the same
                                            // RA_MTGETSTATUS endpoint with the same codes:
                                            // ManualUploadSuccess moves to Arranged and
                                            // UnZipException throws.
                                            string responseData = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETSTATUS, Helper.ToJson(model));
                                            if (responseData != "")
                                            {
                                                var jsonResult = JsonConvert.DeserializeAnonymousType(responseData, new { status = "" });
                                                //根据返回指令开始进行下载操作
                                                if (jsonResult.status == Convert.ToInt32(enumTaskStatus2.ManualUploadSuccess).ToString())
                                                {
                                                    task.CurrStatus = enumTaskStatus.Arranged;
                                                }
                                                if (jsonResult.status == Convert.ToInt32(enumTaskStatus2.UnZipException).ToString())
                                                {
                                                    throw new Exception("服务器打包出错，接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETSTATUS + "，参数" + Helper.ToJson(model) + ",返回：" + jsonResult);
                                                }
                                            }
                                            else
                                            {
                                                MessageWindow.Show("消息", "网络出现异常，请稍后重试或者联系管理员！");
                                            }

                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Arranged)
                                        {
                                            //执行下载
                                            string remoteDownloadPath = string.Format("{0}/{1}.zip", CONSTANT.FTPREMOTEDOWNLOADPATH, task.TaskCode);
                                            // The zip is fetched from
                                            // FTPREMOTEDOWNLOADPATH/<code>.zip into
                                            // ROOTPATH\PluginDownloadPackages\<code>.zip. The
                                            // Downloading step rebuilds this local path with the
                                            // same format to unzip it, so both must stay in step.
                                            string localDownloadPath = string.Format("{0}\\{1}.zip", CONSTANT.ROOTPATH + "\\PluginDownloadPackages", task.TaskCode);
                                            task.DownloadJob = new ManualDownLoadJob(remoteDownloadPath, localDownloadPath);
                                            task.DownloadJob.DoJobAsync();

                                            // The job runs in the background, and its progress is
                                            // polled in Downloading from the next pass on.
                                            task.CurrStatus = enumTaskStatus.Downloading;

                                            //保存本地任务
                                            if (CustomerInfo.UserInfo != null)
                                                UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Downloading)
                                        {
                                            //轮询下载
                                            task.DownloadJob.Progress = task.DownloadJob.GetProgress();

                                            //打印文件字节大小为负值时的情况
                                            if (task.DownloadJob.Progress < 0)
                                            {
                                                // A negative progress is only logged with the
                                                // serialized task; the step goes on.
                                                LogHelper.WriteLog("任务信息 "+Helper.ToJson(task), "FTP.GetFileSize");
                                            }

                                            task.DownloadJob.InstantMessaging = task.DownloadJob.GetInstantMessaging();
                                            if (task.DownloadJob.IsSuspended && !task.IsSuspend)
                                            {
                                                task.Suspend();
                                            }

                                            // When done, the zip is extracted into TargetRootPath
                                            // and then deleted. If extraction fails, its message
                                            // is thrown, the catch marks the task Abnormal, and
                                            // the zip stays on disk.
                                            if (task.DownloadJob.Progress >= 1 && task.DownloadJob.IsCompleted)
                                            {
                                                ZipHelper zipHelper = new ZipHelper();
                                                string localDownloadPath = string.Format("{0}\\{1}.zip", CONSTANT.ROOTPATH + "\\PluginDownloadPackages", task.TaskCode);
                                                string outMsg = string.Empty;
                                                if (zipHelper.UnZipFile(localDownloadPath, task.ManualDownloadTask.TargetRootPath, out outMsg))
                                                {
                                                    File.Delete(localDownloadPath);
                                                    //更改任务状态,跳转至下一步
                                                    task.CurrStatus = enumTaskStatus.Downloaded;
                                                }
                                                else
                                                {
                                                    throw new Exception(outMsg);
                                                }
                                            }
                                        }
                                        else if (task.CurrStatus == enumTaskStatus.Downloaded)
                                        {
                                            //将系统预置下载目录文件删除
                                            ServerFileManager.DeleteFiles(string.Format("download/{0}.zip", task.TaskCode));

                                            //更改任务状态,跳转至下一步
                                            task.CurrStatus = enumTaskStatus.Completed;
                                            // The server-side zip is deleted before the task
                                            // completes; if that call throws, the catch marks the
                                            // task Abnormal instead.
                                            task.IsCompleted = true;
                                            task.CompleteTime = DateTime.Now;

                                            //保存本地任务
                                            if (CustomerInfo.UserInfo != null)
                                                UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
                                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                            {
                                                MessageWindow.Show("消息", "手动下载任务执行完毕！");
                                            }));
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // If IsManualSuspend is already set, the task was stopped by a
                                // check, so it is only logged. Otherwise it is suspended. A
                                // timeout is left without IsManualSuspend, so the top of the next
                                // pass resumes it and retries the same step; any other error also
                                // sets IsManualSuspend and Abnormal.
                                if (!task.IsManualSuspend)
                                {
                                    task.Suspend();
                                    if (ex.Message.IndexOf("操作超时") == -1)//超时不标记为异常
                                    {
                                        task.IsManualSuspend = true;
                                        task.CurrStatus = enumTaskStatus.Abnormal;
                                    }
                                }
                                LogHelper.WriteLog(ex.Message);
                                LogHelper.WriteLog(ex, string.Format("处理任务时出错,TaskName:{0},TaskCode:{1},TaskStatus:{2},ErrorMsg:{3}", task.TaskName, task.TaskCode, task.CurrStatus, ex.Message));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached by exceptions not caught per task; the rest of the pass is skipped.
                    LogHelper.WriteLog(ex, "读取任务出现错误！");
                }

                // The sleep is outside the lock, so DoPluginTask and ResetDownLoad can take the
                // list between passes.
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// 重置下载任务,针对客户端异常导致下载失败
        /// </summary>
        public static void ResetDownLoad(string taskCode)
        {
            // taskCode is the scene's upload code; the download task carries it as OldTaskCode.
            lock (CustomerInfo.ClientTasks)
            {
                // Only the first task whose OldTaskCode matches is restarted; with no match
                // nothing happens. The task goes back to DownloadInit with a new DownloadJob built
                // from OldTaskCode, the same server path form and its TaskDesc.SubTaskList, so
                // DoTask's DownloadInit step picks it up again.
                ClientTask task = CustomerInfo.ClientTasks.Find(e => e.OldTaskCode == taskCode);
                if (task != null)
                {
                    LogHelper.WriteLog(string.Format("重启了一条新回传任务,TaskName:{0},TaskCode:{1}", task.TaskName, task.TaskCode));

                    //更改任务状态,跳转至下一步
                    task.CurrStatus = enumTaskStatus.DownloadInit;
                    string serverPath = "working/" + CustomerInfo.UserInfo.AccountName;
                    task.DownloadJob = new DownloadJob(task.OldTaskCode, serverPath, task.TaskDesc.SubTaskList);
                    task.DownloadJob.DoJobAsync();
                 
                }

            }
           
        }
        /// <summary>
        /// 全局Maya素材库：提交任务时自动压缩素材库中的Maya源文件。
        /// 其他插件的预处理均在点击提交按钮时完成，maya预处理开启线程轮询，单独处理。
        /// </summary>
        public static void MayaAbundantPreprocess()
        {
            // Every second, takes one key from MayaAbundants and works on that task; with an empty
            // dictionary the pass does nothing.
            while (true)
            {
                // taskid is reset each pass, so the catch looks up only the task this pass worked
                // on.
                string taskid = string.Empty;
                try
                {
                    if (CustomerInfo.MayaAbundants.Count > 0)
                    { 
                        // The key chosen here stays in the dictionary until the task is fully
                        // processed, so a task that keeps failing is taken up again on later
                        // passes.
                        taskid = CustomerInfo.MayaAbundants.Keys.First(); 
                        TaskDesc taskDesc = CustomerInfo.MayaAbundants[taskid];
                        LogHelper.WriteLog(string.Format("开始执行maya预处理任务,原始XML：{0}", Helper.ToJson(taskDesc)));
                        // A task with no flagged asset left is dropped at once, though its XML is
                        // still rewritten below.
                        if (taskDesc.AssetFileList.FirstOrDefault(a => a.ExProperty == CONSTANT.MAYAABUNDANTFLAG) == null)
                            CustomerInfo.MayaAbundants.Remove(taskid);
                        // The loop exits only once every flagged asset has been zipped. A zip
                        // that returns false is a failure, reported and retried like an
                        // exception.
                        while (taskDesc.AssetFileList.FirstOrDefault(a => a.ExProperty == CONSTANT.MAYAABUNDANTFLAG) != null)
                        {
                            LogHelper.WriteLog("MayaAbundantPreprocess while");
                            // Each flagged asset is zipped into a new Guid-named file inside the
                            // asset's own path. For example, Path "D:\scene\" gives
                            // "D:\scene\<guid>.zip" once the trailing backslash is trimmed.
                            // ZipFile also receives asset.Regex and true.
                            string zipName = Guid.NewGuid().ToString();
                            LogHelper.WriteLog("zipName:"+ zipName);
                            Asset asset = taskDesc.AssetFileList.First(a => a.ExProperty == CONSTANT.MAYAABUNDANTFLAG);
                            ZipHelper zipHelper = new ZipHelper();
                            string outMsg = string.Empty;
                            string newPath = string.Format("{0}\\{1}.zip", asset.Path.TrimEnd('\\'), zipName);
                            LogHelper.WriteLog("newPath:"+ newPath);
                            if (zipHelper.ZipFile(asset.Path, asset.Regex, newPath, out outMsg,true))
                            {
                                LogHelper.WriteLog("Zip File if true ");
                                lock (new object())
                                {
                                    // On success the asset points at the zip and its ExProperty
                                    // becomes NEEDUNZIPPACKAGE, which takes it out of the loop's
                                    // condition; First then finds the next flagged asset.
                                    asset.Path = newPath;
                                    asset.ExProperty = CONSTANT.NEEDUNZIPPACKAGE;
                                }
                            }
                            else
                                throw new Exception(outMsg);
                        }
                        // The task's TaskDesc.xml under ROOTPATH\PluginTasks\<taskid> is deleted
                        // and written again from the updated object, so a later read of that file
                        // sees the zip paths and the new markers.
                        string xmlPath = String.Format(@"{0}\PluginTasks\{1}\TaskDesc.xml", CONSTANT.ROOTPATH, taskid);
                        LogHelper.WriteLog("xmlPath" + xmlPath);
                        if (File.Exists(xmlPath))
                            File.Delete(xmlPath);
                        // The key is removed only after the XML is written and no flagged asset
                        // remains. Removing it frees DoPluginTask to read the folder of that name
                        // again.
                        if (Helper.ToXmlFile(taskDesc, xmlPath))
                        {
                            if (taskDesc.AssetFileList.FirstOrDefault(a => a.ExProperty == CONSTANT.MAYAABUNDANTFLAG) == null)
                                CustomerInfo.MayaAbundants.Remove(taskid);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The notice is shown once per task: IsAbnormal becomes "True" after the first
                    // failure, so later failures of the same task, retried each second, are
                    // neither shown nor logged.
                    if (CustomerInfo.MayaAbundants.ContainsKey(taskid) && CustomerInfo.MayaAbundants[taskid].IsAbnormal != "True")
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            CustomMessageBox.Show("消息", "找不到相关文件或文件正被占用!");
                        }));
                        CustomerInfo.MayaAbundants[taskid].IsAbnormal = "True";
                        LogHelper.WriteLog(ex, "读取maya插件预处理出错！");
                    }
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Event handler that asks MainWindow.ShowMainWindow to show the main window with the
        /// argument 2.
        /// </summary>
        private static void MessageWindow_ContentClick(object sender, EventArgs e)
        {
            MainWindow.ShowMainWindow(2);
        }

        /// <summary>
        /// 插件产品套餐升级
        /// </summary>
        public static void DoPluginBillingSuiteUpdate()
        {
            // Every minute, checks each entry of InstalledPluginInfos through a plugin instance
            // created from its ClsType name.
            while (true)
            {
                try
                {
                    foreach (var item in CustomerInfo.InstalledPluginInfos)
                    {
                        // Type.GetType returns null for a name it cannot resolve, and
                        // CreateInstance then throws. A type that does not implement IPlugin gives
                        // null from the as cast, and the next call throws. Either way the catch
                        // logs it, and the rest of the list waits for the next minute.
                        IPlugin pluginIns = Activator.CreateInstance(Type.GetType(item.ClsType)) as IPlugin;
                        // An uninstalled plugin is removed and the loop breaks at once, because
                        // changing the list ends the foreach enumeration. At most one entry is
                        // removed per minute, and the entries after it are checked on the next
                        // pass.
                        if (pluginIns.IsPluginUninstalled(item.ProductSetupPath, item.ProductVersion))
                        {
                            lock (new object())
                            {
                                CustomerInfo.InstalledPluginInfos.Remove(item);
                            }
                            break;
                        }
                        // For a plugin that is still installed, UpdateBillingSuite runs only when
                        // EscalateBillingSuite returns true.
                        if (pluginIns.EscalateBillingSuite())
                        {
                            pluginIns.UpdateBillingSuite(item.ProductSetupPath, item.ProductVersion);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, "更新产品套餐出现错误！");
                }

                Thread.Sleep(60000);
            }
        }
    }
}

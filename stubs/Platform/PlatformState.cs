// Part of the render-platform stand-in (see Program.cs): the REST services, their in-memory state
// and the simulated renders. Request and reply shapes follow what the client sends and parses.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Platform
{
    public class PlatformState
    {
        public const string AccountName = "demo";
        public const string AccountSid = "1001";
        /// <summary>The password of the seeded user; the client sends MD5("jalsalio" + password).</summary>
        public const string SeedPassword = "demo123";
        private const long QuotaMB = 10240;
        /// <summary>
        /// In this stub, renders finish a fixed ten seconds after they start whatever their frame
        /// count, rather than when actual rendering work is done.
        /// </summary>
        private static readonly TimeSpan RenderTime = TimeSpan.FromSeconds(10);

        private readonly object gate = new object();
        private readonly string data;
        private readonly string restHost;
        private readonly string ftpHost;
        private readonly string token = Guid.NewGuid().ToString("N");
        private decimal balance;
        private int nextSid = 1;
        private int nextSceneNo = 10001;
        private readonly List<Scene> scenes = new List<Scene>();
        private readonly List<JsonObject> messages = new List<JsonObject>();
        private readonly Dictionary<string, int> requestStatus = new Dictionary<string, int>();
        private readonly HashSet<string> knownMd5 = new HashSet<string>();
        private readonly Dictionary<string, string> projectNames = new Dictionary<string, string>();
        private readonly HashSet<string> mediaLibrary = new HashSet<string>();

        private class Scene
        {
            public int Sid;
            public string SceneNo, Code, Name, Product, Project, SourceFile;
            public string Status = "11";
            public DateTime Created = DateTime.Now, RenderStart = DateTime.Now;
            public DateTime? End;
            public List<RenderTask> Tasks = new List<RenderTask>();
        }

        private class RenderTask
        {
            public int Sid;
            public string SubId, Name, Status = "3", Stage;
            public DateTime? Start = DateTime.Now, End;
            public List<Job> Jobs = new List<Job>();
        }

        private class Job
        {
            public int Sid;
            public string Frame, Output;
            public bool Done;
        }

        public PlatformState(string dataFolder, string restHost, string ftpHost)
        {
            data = dataFolder;
            this.restHost = restHost;
            this.ftpHost = ftpHost;
            foreach (string folder in new[] { "uploaded", "download", "clientErrorLog", "working/" + AccountName })
                Directory.CreateDirectory(Path.Combine(data, folder));
            AddMessage("Admin", "欢迎使用渲染平台", "您的账户已开通，可以提交渲染任务。", "01");
            AddMessage("Admin", "计费说明", "渲染按核心小时计费，完成后请确认账单。", "01");
            AddMessage("Admin", "系统维护通知", "平台将于周日凌晨维护两小时。", "02");
        }

        private void AddMessage(string from, string title, string content, string msgType)
        {
            messages.Add(new JsonObject
            {
                ["MsgSid"] = (nextSid++).ToString(), ["MsgTitle"] = title, ["MsgContent"] = content,
                ["FromUser"] = from, ["toUser"] = AccountName, ["msgType"] = msgType,
                ["MsgTypeName"] = msgType == "01" ? "通知" : "消息", ["readFlag"] = "02", ["ReadFlagName"] = "未读",
                ["SendDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["inboxInUse"] = "1"
            });
        }

        public Reply Handle(string method, string path, string query, string body)
        {
            Dictionary<string, string> p = Params(query, body);
            JsonNode json = ParseJson(body);
            lock (gate)
            {
                Advance();
                return Route(path.TrimEnd('/'), p, json) ?? new Reply { Status = 404, Body = Encoding.UTF8.GetBytes("not found") };
            }
        }

        private Reply Route(string path, Dictionary<string, string> p, JsonNode json)
        {
            const string ws = "/dalvemex-ws/rest", storage = "/dalvemex-storage-ws/rest";
            if (path.StartsWith(ws + "/balance/insertBalance/product/"))
                return Json(new JsonObject { ["status"] = balance > 0 ? "success" : "failure", ["message"] = balance > 0 ? "" : "余额不足" });
            if (path.StartsWith(ws + "/billingOperation/billingConfirm2/"))
                return ConfirmBill(path.Substring(path.LastIndexOf('/') + 1));
            if (path.StartsWith(ws + "/job/getThumbnails/"))
                return Thumbnails(path.Substring(path.LastIndexOf('/') + 1));
            if (path.StartsWith("/output/"))
                return File(path.Substring("/output/".Length));
            if (path.StartsWith(ws + "/system/getMaxSid/"))
                return Json(new JsonObject { ["id"] = (nextSceneNo++).ToString() });
            switch (path)
            {
                // This route exists for the stub's own use: it adds the given amount to the
                // balance by hand.
                case "/standin/credit":
                    balance += decimal.Parse(p.GetValueOrDefault("amount", "0"));
                    return Text(balance.ToString());
                case ws + "/user/verify": return Login(json);
                case ws + "/system/CURR_STATUS":
                    return Codes(("11", "渲染中"), ("91", "完成"), ("81", "已结算"));
                case ws + "/system/JOB_STATUS":
                    return Codes(("1", "等待"), ("3", "渲染中"), ("4", "完成"), ("5", "暂停"), ("7", "已取消"));
                case ws + "/system/MSG_TYPE": return Codes(("01", "通知"), ("02", "消息"));
                case ws + "/system/READ_FLAG": return Codes(("01", "已读"), ("02", "未读"));
                case ws + "/account/balance": return Json(new JsonObject { ["data"] = balance.ToString("0.00") });
                case ws + "/user/getSpace":
                    double used = UsedMB() / 1024d;
                    return Json(new JsonObject
                    {
                        ["availableSpace"] = (QuotaMB / 1024d - used).ToString("0.00"), ["useSpace"] = used.ToString("0.00"),
                        ["useDis"] = (used * 1024 / QuotaMB * 100).ToString("0.00"), ["defaultSpace"] = (QuotaMB / 1024).ToString()
                    });
                case storage + "/filemgr/getAvailableSpace":
                    double size = double.Parse(Str(json, "size") ?? "0");
                    return Json(new JsonObject { ["result"] = (QuotaMB - UsedMB() - size).ToString("0.00") });
                case ws + "/level/findLevenDiscount": return Text("1.00");
                case ws + "/order/find/01":
                    return Json(new JsonArray(
                        new JsonObject { ["productSid"] = "1", ["productName"] = "标准", ["description"] = "标准节点 1核心小时" },
                        new JsonObject { ["productSid"] = "2", ["productName"] = "高配", ["description"] = "高配节点 2核心小时" }));
                case ws + "/request/findlist": return FindScenes(p);
                case ws + "/task/findByCriteria": return FindTasks(p);
                case ws + "/job/findByCriteria": return FindJobs(p);
                case ws + "/request/deleteRequest":
                    scenes.RemoveAll(s => s.Sid.ToString() == Str(json, "requestSid") && s.Status == "81");
                    return Text("True");
                case ws + "/request/forceCompleteRequest":
                    Scene forced = scenes.FirstOrDefault(s => s.Sid.ToString() == Str(json, "requestSid"));
                    if (forced != null && forced.Status == "11") Finish(forced);
                    return Text("True");
                case ws + "/billingOperation/getBillingJobCpuAndUserLevelInfo":
                    Scene billed = scenes.FirstOrDefault(s => s.Sid.ToString() == p.GetValueOrDefault("requestSid"));
                    return Json(new JsonObject { ["data"] = new JsonObject { ["Discount"] = "1.00", ["SumJobCpu"] = (billed == null ? 0 : Cost(billed)).ToString("0.00") } });
                case ws + "/msp": return RenderAction(json);
                case ws + "/msp/get": return RenderQuery(json);
                case ws + "/message/findMessageList": return FindMessages(p);
                case ws + "/message/updateMessages":
                    foreach (JsonNode change in json is JsonArray list ? list : new JsonArray(json?.DeepClone()))
                        UpdateMessages(m => Str(m, "MsgSid") == (Str(change, "msgSid") ?? Str(change, "MsgSid")), change);
                    return Text("True");
                case ws + "/message/updateAllMessages":
                    UpdateMessages(m => true, json);
                    return Text("True");
                case ws + "/message/addMessage":
                    AddMessage(Str(json, "fromUser"), Str(json, "msgTitle"), Str(json, "msgContent"), "02");
                    JsonObject sent = messages[messages.Count - 1];
                    sent["FromUser"] = Str(json, "fromUser");
                    sent["toUser"] = Str(json, "toUser");
                    sent["inboxInUse"] = "0";
                    return Text("True");
                case storage + "/filediff/getDiff": return MarkExisting(json, a => knownMd5.Contains(Str(a, "MD5") ?? ""));
                case storage + "/filediff/updateRequest":
                    requestStatus[Str(json, "TaskCode") ?? ""] = int.Parse(Str(json, "Status") ?? "0");
                    return Text("Update Sccuess");
                case storage + "/filediff/fileUploaded": return SceneFromUpload(json, true);
                case storage + "/filediff/processDirectly": return SceneFromUpload(json, false);
                case "/filemgr/checkZip": return Text(IsZip(p.GetValueOrDefault("fileName", "")) ? "True" : "False");
                case storage + "/ManualTrans/beforeupload":
                    Reply diff = MarkExisting(json, a => false);
                    JsonObject task = JsonNode.Parse(diff.Body).AsObject();
                    long bytes = task["AssetFileList"]?.AsArray().Sum(a => long.Parse(Str(a, "Size") ?? "0")) ?? 0;
                    if (task["ExtendInfo"] is JsonObject info) info["IsSpaceNotEnough"] = bytes / 1048576d > QuotaMB - UsedMB();
                    return Json(task);
                case storage + "/ManualTrans/afterupload": return ManualUploaded(json);
                case storage + "/ManualTrans/download": return ManualDownload(json);
                case storage + "/ManualTrans/getstatus":
                    return Json(new JsonObject { ["status"] = requestStatus.GetValueOrDefault(Str(json, "TaskCode") ?? "", 0).ToString() });
                case storage + "/ManualTrans/checkFileName": return MarkExisting(json, a => mediaLibrary.Contains(Path.GetFileName((Str(a, "Path") ?? "").Replace('\\', '/'))));
                case storage + "/ManualTrans/isMediaExist": return Text(mediaLibrary.Contains(MediaName(Str(json, "serverPath"))) ? "True" : "False");
                case storage + "/ManualTrans/addIntoMA":
                    mediaLibrary.Add(MediaName(Str(json, "serverPath") ?? p.GetValueOrDefault("serverPath")));
                    return Text("True");
                case storage + "/ManualTrans/delAsset": return Text(Delete(Str(json, "serverPath")) ? "True" : "False");
                case storage + "/ManualTrans/renameFile": return Text(Move(Str(json, "originalPath"), Str(json, "targetPath"), false) ? "True" : "False");
                case storage + "/ManualTrans/delProject":
                    projectNames.Remove(Str(json, "projectCode") ?? "");
                    return Text("True");
                case storage + "/ManualTrans/renameProject":
                    projectNames[Str(json, "projectCode") ?? ""] = Str(json, "projectName");
                    return Text("True");
                case storage + "/ManualTrans/delTask":
                    requestStatus.Remove(Str(json, "TaskCode") ?? "");
                    return Text("True");
                case storage + "/filemgr/getProjectNamesbyCodes":
                    var names = new JsonObject();
                    foreach (JsonNode code in json?["projectCodes"]?.AsArray() ?? new JsonArray())
                        names[code.GetValue<string>()] = projectNames.GetValueOrDefault(code.GetValue<string>(), code.GetValue<string>());
                    return Json(names);
                case storage + "/filemgr/getProjectCodesbyNames":
                    var codes = new JsonObject();
                    foreach (JsonNode name in json?["projectNames"]?.AsArray() ?? new JsonArray())
                        codes[name.GetValue<string>()] = projectNames.FirstOrDefault(n => n.Value == name.GetValue<string>()).Key ?? name.GetValue<string>();
                    return Json(codes);
                case "/filemgr/getSubFoldersAndFiles": return List(p.GetValueOrDefault("serverPath", ""));
                case "/filemgr/createFolder":
                    Directory.CreateDirectory(Local(p.GetValueOrDefault("serverPath")));
                    return Text("True");
                case "/filemgr/copyFiles": return Text(Move(p.GetValueOrDefault("originalPath"), p.GetValueOrDefault("targetPath"), true) ? "True" : "False");
                case "/filemgr/cutFiles":
                case "/filemgr/moveFiles":
                    string target = p.GetValueOrDefault("targetPath", "").TrimEnd('/') + "/" + Path.GetFileName(p.GetValueOrDefault("originalPath", "").TrimEnd('/'));
                    return Text(Move(p.GetValueOrDefault("originalPath"), target, false) ? "True" : "False");
                case "/filemgr/compressionFile":
                    string folder = Local(p.GetValueOrDefault("serverPath"));
                    if (!Directory.Exists(folder)) return Text("False");
                    System.IO.File.Delete(folder.TrimEnd('/') + ".zip");
                    ZipFile.CreateFromDirectory(folder, folder.TrimEnd('/') + ".zip");
                    return Text("True");
                case "/filemgr/decompressionFile":
                    string zip = Local(p.GetValueOrDefault("serverPath"));
                    if (!IsZip(p.GetValueOrDefault("serverPath"))) return Text("False");
                    ZipFile.ExtractToDirectory(zip, Path.Combine(Path.GetDirectoryName(zip), Path.GetFileNameWithoutExtension(zip)), true);
                    return Text("True");
                case "/AutoUpdater.xml":
                case "/3dMaxPluginUpdater.xml":
                case "/MayaPluginUpdater.xml":
                    return Reply.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><AutoUpdater><URLAddres>http://" + restHost + "/</URLAddres><UpdateTime>2018-01-01T00:00:00</UpdateTime><Version>"
                        + (path == "/AutoUpdater.xml" ? "1.0.2" : "1.0") + "</Version><UpdateFile>" + Path.GetFileNameWithoutExtension(path).Replace("Updater", "") + ".zip</UpdateFile></AutoUpdater>", "text/xml; charset=utf-8");
            }
            if (path == "" || path.EndsWith(".html") || path.EndsWith(".jsp"))
                return Reply.Text("<html><body><h3>渲染平台</h3><p>" + path + "</p></body></html>", "text/html; charset=utf-8");
            return null;
        }

        private Reply Login(JsonNode json)
        {
            // Only the single seeded account is accepted here. The check compares the MD5 of the
            // salted seed password with what the client sends, rather than looking up a user
            // store.
            if (Str(json, "userName") != AccountName || Str(json, "password") != Md5("jalsalio" + SeedPassword))
                return Json(new JsonObject { ["status"] = "failure", ["message"] = "用户名或密码错误" });
            return Json(new JsonObject
            {
                ["id"] = AccountSid, ["platformInternetUrl"] = restHost, ["platformIntranetUrl"] = restHost,
                ["pythonInternetUrl"] = restHost, ["pythonIntranetUrl"] = restHost,
                ["ftpInternetUrl"] = ftpHost, ["ftpIntranetUrl"] = ftpHost,
                ["clientFtpUsername"] = FtpAccount.UserName, ["clientFtpPassword"] = FtpAccount.Password,
                ["user"] = new JsonObject { ["userSid"] = AccountSid, ["account"] = AccountName, ["email"] = AccountName + "@example.com", ["token"] = token, ["nickName"] = AccountName },
                ["account"] = new JsonObject { ["accountSid"] = AccountSid, ["usableCredit"] = balance.ToString("0.00"), ["accountName"] = AccountName, ["accountType"] = "01", ["status"] = "1" }
            });
        }

        /// <summary>
        /// A scene from an uploaded (or, on the intranet, directly processed) task description:
        /// one render task per sub-task, one job per frame.
        /// </summary>
        private Reply SceneFromUpload(JsonNode desc, bool uploaded)
        {
            string code = Str(desc, "ID");
            if (uploaded && !IsZip("uploaded/" + code + ".zip"))
                return Text("zip missing");
            foreach (JsonNode asset in desc?["AssetFileList"]?.AsArray() ?? new JsonArray())
                if (Str(asset, "MD5") != null) knownMd5.Add(Str(asset, "MD5"));
            var scene = new Scene
            {
                Sid = nextSid++, Code = code, Name = Str(desc, "Name"), SceneNo = Str(desc["ExtendInfo"], "SceneNo") ?? (nextSceneNo++).ToString(),
                Product = Str(desc["AppInfo"], "Name") ?? Str(desc, "Type") ?? "", SourceFile = Str(desc["SourceFileList"]?[0], "Path") ?? "",
                Project = Str(desc["ExtendInfo"], "ProjectDirName") is string dir && dir.Length > 0 ? dir : code
            };
            foreach (JsonNode sub in desc?["SubTaskList"]?.AsArray() ?? new JsonArray())
            {
                var task = new RenderTask { Sid = nextSid++, SubId = Str(sub, "ID"), Name = scene.Name, Stage = Str(sub, "PreviewRender") == "true" ? "预渲染" : "全渲染" };
                int.TryParse(Str(sub, "FrameStart"), out int first);
                if (!int.TryParse(Str(sub, "FrameEnd"), out int last)) last = first;
                if (!int.TryParse(Str(sub, "FrameStep"), out int step) || step < 1) step = 1;
                // In this stub, each sub-task gets at most 20 jobs, so longer frame ranges are cut
                // short, unlike a real render that covers every frame. A missing FrameEnd yields a
                // single-frame task, and a missing or non-positive FrameStep counts as 1.
                for (int frame = first; frame <= last && task.Jobs.Count < 20; frame += step)
                    task.Jobs.Add(new Job { Sid = nextSid++, Frame = frame.ToString() });
                scene.Tasks.Add(task);
            }
            scenes.Add(scene);
            return Text(uploaded ? "" : "success");
        }

        /// <summary>
        /// Renders finish RenderTime after they start: each job leaves a blank image in the
        /// scene's Output folder, and the scene then waits for its bill (status 91).
        /// </summary>
        private void Advance()
        {
            foreach (Scene scene in scenes.Where(s => s.Status == "11" && DateTime.Now - s.RenderStart >= RenderTime))
                Finish(scene);
        }

        private void Finish(Scene scene)
        {
            foreach (RenderTask task in scene.Tasks.Where(t => t.Status == "3"))
            {
                foreach (Job job in task.Jobs.Where(j => !j.Done))
                {
                    job.Output = $"working/{AccountName}/{scene.Project}/Output/{scene.SceneNo}/{task.SubId}_{job.Frame.PadLeft(4, '0')}.png";
                    Directory.CreateDirectory(Path.GetDirectoryName(Local(job.Output)));
                    // Each job's output is the fixed blank image here, not a rendered frame.
                    System.IO.File.WriteAllBytes(Local(job.Output), BlankPng);
                    job.Done = true;
                }
                task.Status = "4";
                task.End = DateTime.Now;
            }
            if (scene.Tasks.All(t => t.Status == "4" || t.Status == "7"))
            {
                scene.Status = "91";
                scene.End = DateTime.Now;
            }
        }

        private static decimal Cost(Scene scene)
        {
            // Cost in this stub is a flat 0.5 per finished job, not measured from the render's
            // actual core hours.
            return scene.Tasks.Sum(t => t.Jobs.Count(j => j.Done)) * 0.5m;
        }

        private Reply ConfirmBill(string requestSid)
        {
            Scene scene = scenes.FirstOrDefault(s => s.Sid.ToString() == requestSid && s.Status == "91");
            if (scene == null)
                return Json(new JsonObject { ["status"] = "failure", ["message"] = "账单不存在" });
            if (balance < Cost(scene))
                return Json(new JsonObject { ["status"] = "failure", ["message"] = "余额不足" });
            balance -= Cost(scene);
            scene.Status = "81";
            return Json(new JsonObject { ["status"] = "success" });
        }

        private Reply RenderAction(JsonNode json)
        {
            string taskId = Str(json, "taskId");
            Scene scene = scenes.FirstOrDefault(s => s.Tasks.Any(t => t.Sid.ToString() == taskId));
            if (scene == null)
                return Json(new JsonObject { ["status"] = "failure" });
            RenderTask task = scene.Tasks.First(t => t.Sid.ToString() == taskId);
            string before = task.Status;
            switch (Str(json, "action"))
            {
                case "pauseTask": if (task.Status == "3") task.Status = "5"; break;
                case "resumeTask": if (task.Status == "5") task.Status = "3"; break;
                case "cancelTask": if (task.Status == "3" || task.Status == "5") task.Status = "7"; break;
                case "restartTask":
                case "confirmRender":
                    if (Str(json, "action") == "confirmRender" && task.Stage != "预渲染") break;
                    if (task.Status != "4" && task.Status != "7") break;
                    task.Stage = "全渲染";
                    task.Status = "3";
                    task.Jobs.ForEach(j => j.Done = false);
                    task.Start = DateTime.Now;
                    task.End = null;
                    scene.Status = "11";
                    scene.RenderStart = DateTime.Now;
                    break;
            }
            if (scene.Status == "11" && scene.Tasks.All(t => t.Status == "4" || t.Status == "7"))
                Finish(scene);
            return Json(new JsonObject { ["status"] = before == task.Status ? "failure" : "success" });
        }

        /// <summary>
        /// msp/get: the output files of a request, or which scenes may be downloaded. Results may
        /// be downloaded once the scene's bill is paid (status 81).
        /// </summary>
        private Reply RenderQuery(JsonNode json)
        {
            var result = new JsonObject();
            if (Str(json, "action") == "getOutputFileList")
            {
                Scene scene = scenes.FirstOrDefault(s => s.Code == Str(json, "requestCode"));
                var files = new JsonArray();
                if (scene != null)
                    foreach (RenderTask task in scene.Tasks)
                        foreach (Job job in task.Jobs.Where(j => j.Done))
                            files.Add(new JsonObject
                            {
                                ["jobId_sequenceNum"] = job.Sid.ToString("D8"), ["taskCode"] = task.SubId, ["canDownload"] = scene.Status == "81",
                                ["fileFullPath"] = job.Output.Substring(("working/" + AccountName).Length).Replace("/", "\\\\")
                            });
                result["requestStatus"] = scene == null ? "-1" : "1";
                result["isCompleted"] = scene != null && scene.Status == "81";
                result["cls"] = files;
            }
            else
            {
                var map = new JsonObject();
                foreach (JsonNode sceneNo in json?["sceneNo"]?.AsArray() ?? new JsonArray())
                    map[sceneNo.GetValue<string>()] = scenes.Any(s => s.SceneNo == sceneNo.GetValue<string>() && s.Status == "81");
                result["status"] = true;
                result["requestCanDownloadMap"] = map;
            }
            return Json(new JsonObject { ["data"] = result.ToJsonString() });
        }

        private Reply FindScenes(Dictionary<string, string> p)
        {
            IEnumerable<Scene> found = scenes.Where(s =>
                (string.IsNullOrEmpty(p.GetValueOrDefault("taskNameLike")) || (s.Name ?? "").Contains(p["taskNameLike"]))
                && (string.IsNullOrEmpty(p.GetValueOrDefault("currStatus")) || s.Status == p["currStatus"])
                && (!DateTime.TryParse(p.GetValueOrDefault("startTimeFrom"), out DateTime from) || s.Created >= from)
                && (!DateTime.TryParse(p.GetValueOrDefault("startTimeTo"), out DateTime to) || s.Created <= to));
            var rows = new JsonArray(found.OrderByDescending(s => s.Sid).Select(s => (JsonNode)SceneRow(s)).ToArray());
            if (p.GetValueOrDefault("pagesize") == "0")
                return Json(new JsonObject { ["Rows"] = rows, ["TotalRows"] = rows.Count.ToString() });
            return Page(rows, p);
        }

        private JsonObject SceneRow(Scene s)
        {
            int done = s.Tasks.Sum(t => t.Jobs.Count(j => j.Done)), all = s.Tasks.Sum(t => t.Jobs.Count);
            return new JsonObject
            {
                ["requestSid"] = s.Sid.ToString(), ["sceneNo"] = s.SceneNo, ["taskName"] = s.Name, ["currStatus"] = s.Status,
                ["currStatusLable"] = StatusName(s.Status), ["sfile"] = s.SourceFile, ["productName"] = s.Product,
                ["cpuUsage"] = Cost(s).ToString("0.00"), ["createdDt"] = Time(s.Created), ["taskStartTime"] = Time(s.RenderStart),
                ["endTime"] = Time(s.End), ["createdBy"] = AccountName, ["completedJobNum"] = done.ToString(),
                ["uncompletedJobNum"] = (all - done).ToString(), ["failedJobNum"] = "0", ["nodeNumber"] = "1",
                ["outputPathTag"] = $"working/{AccountName}/{s.Project}/Output/{s.SceneNo}", ["productPayType"] = "0",
                ["productType"] = "01", ["uprice"] = "1", ["isUsedMemberDiscount"] = "0", ["taskType"] = "渲染",
                ["RenderProgress"] = all == 0 ? "0" : (done * 100 / all).ToString(), ["startTime"] = Time(s.RenderStart),
                ["taskTimeLeftSum"] = s.Status == "11" ? Math.Max(0, (RenderTime - (DateTime.Now - s.RenderStart)).TotalHours).ToString("0.####", CultureInfo.InvariantCulture) : "0"
            };
        }

        private static string StatusName(string status)
        {
            switch (status) { case "11": return "渲染中"; case "91": return "完成"; default: return "已结算"; }
        }

        private Reply FindTasks(Dictionary<string, string> p)
        {
            Scene scene = scenes.FirstOrDefault(s => s.Sid.ToString() == p.GetValueOrDefault("requestSid"));
            var rows = new JsonArray();
            foreach (RenderTask t in scene?.Tasks.Where(t => string.IsNullOrEmpty(p.GetValueOrDefault("taskStatus")) || t.Status == p["taskStatus"]) ?? Enumerable.Empty<RenderTask>())
                rows.Add(new JsonObject
                {
                    ["taskSid"] = t.Sid.ToString(), ["taskNo"] = t.Sid.ToString(), ["taskName"] = t.Name, ["requestSid"] = scene.Sid.ToString(),
                    ["userSid"] = AccountSid, ["guidCode"] = scene.Code, ["sceneNo"] = scene.SceneNo, ["taskStatus"] = t.Status,
                    ["taskStatusName"] = new Dictionary<string, string> { ["1"] = "等待", ["3"] = "渲染中", ["4"] = "完成", ["5"] = "暂停", ["7"] = "已取消" }[t.Status],
                    ["taskStageName"] = t.Stage, ["taskTypeName"] = "渲染", ["totalFrameNum"] = t.Jobs.Count.ToString(),
                    ["cpuUsage"] = (t.Jobs.Count(j => j.Done) * 0.5m).ToString("0.00"), ["completedJobNum"] = t.Jobs.Count(j => j.Done).ToString(),
                    ["failedJobNum"] = "0", ["startTime"] = Time(t.Start), ["endTime"] = Time(t.End), ["timeLeft"] = t.Status == "3" ? "1" : "0",
                    ["progress"] = (t.Jobs.Count == 0 ? 0 : t.Jobs.Count(j => j.Done) * 100 / t.Jobs.Count).ToString()
                });
            return Page(rows, p);
        }

        private Reply FindJobs(Dictionary<string, string> p)
        {
            RenderTask task = scenes.SelectMany(s => s.Tasks).FirstOrDefault(t => t.Sid.ToString() == p.GetValueOrDefault("taskSid"));
            var rows = new JsonArray();
            foreach (Job j in task?.Jobs.Where(j => Matches(p, "frameStart", j.Frame) && Matches(p, "jobNo", j.Sid.ToString())
                && Matches(p, "jobStatus", j.Done ? "4" : task.Status)) ?? Enumerable.Empty<Job>())
                rows.Add(new JsonObject
                {
                    ["jobSid"] = j.Sid.ToString(), ["jobNo"] = j.Sid.ToString(), ["taskNo"] = task.Sid.ToString(), ["frameStart"] = j.Frame,
                    ["jobStatus"] = j.Done ? "4" : task.Status, ["jobStatusName"] = j.Done ? "完成" : "渲染中", ["cpuUsage"] = j.Done ? "0.50" : "0.00",
                    ["startTime"] = Time(task.Start), ["endTime"] = j.Done ? Time(task.End ?? DateTime.Now) : null,
                    ["thumbnail"] = j.Done ? $"http://{restHost}/output/{j.Output}" : ""
                });
            return Page(rows, p);
        }

        /// <summary>A filter parameter that is absent or empty matches every value.</summary>
        private static bool Matches(Dictionary<string, string> p, string name, string value)
        {
            return string.IsNullOrEmpty(p.GetValueOrDefault(name)) || p[name] == value;
        }

        private Reply Thumbnails(string jobSid)
        {
            Job job = scenes.SelectMany(s => s.Tasks).SelectMany(t => t.Jobs).FirstOrDefault(j => j.Sid.ToString() == jobSid && j.Done);
            var urls = new JsonObject();
            if (job != null) urls[Path.GetFileName(job.Output)] = $"http://{restHost}/output/{job.Output}";
            return Json(new JsonObject { ["data"] = urls.ToJsonString() });
        }

        private Reply FindMessages(Dictionary<string, string> p)
        {
            var rows = new JsonArray(messages.Where(m =>
                Str(m, "toUser") == p.GetValueOrDefault("toUser", AccountName) && Str(m, "inboxInUse") == "1"
                && (string.IsNullOrEmpty(p.GetValueOrDefault("readFlag")) || Str(m, "readFlag") == p["readFlag"])
                && (string.IsNullOrEmpty(p.GetValueOrDefault("msgType")) || Str(m, "msgType") == p["msgType"]))
                .Reverse().Select(m => m.DeepClone()).ToArray());
            return Page(rows, p);
        }

        /// <summary>
        /// A change with inboxInUse "0" deletes the message from the inbox; any other marks it read.
        /// </summary>
        private void UpdateMessages(Func<JsonObject, bool> which, JsonNode change)
        {
            foreach (JsonObject m in messages.Where(m => Str(m, "toUser") == AccountName).Where(which))
            {
                if (Str(change, "inboxInUse") == "0") m["inboxInUse"] = "0";
                else { m["readFlag"] = "01"; m["ReadFlagName"] = "已读"; }
            }
        }

        private Reply ManualUploaded(JsonNode task)
        {
            string code = Str(task, "ID");
            string target = Str(task, "TargetRootPath") ?? "";
            target = target.Contains("{assetfolder}") ? "Asset/" : target.TrimStart('/');
            if (!string.IsNullOrEmpty(Str(task, "Name")))
                projectNames[code] = Str(task, "Name");
            try
            {
                ZipFile.ExtractToDirectory(Local("uploaded/" + code + ".zip"), Local($"working/{AccountName}/{target}"), true);
                foreach (JsonNode asset in task?["AssetFileList"]?.AsArray() ?? new JsonArray())
                    if (Str(asset, "MD5") != null) knownMd5.Add(Str(asset, "MD5"));
                requestStatus[code] = 5;
            }
            catch (Exception)
            {
                requestStatus[code] = -1;
            }
            return Text("");
        }

        /// <summary>
        /// Packs the requested files and folders into download/&lt;ID&gt;.zip for the client to fetch.
        /// </summary>
        private Reply ManualDownload(JsonNode task)
        {
            string code = Str(task, "ID");
            string root = Local(Str(task, "ZipRootPath"));
            try
            {
                string zipPath = Local("download/" + code + ".zip");
                System.IO.File.Delete(zipPath);
                using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    foreach (JsonNode file in task?["DownloadFileList"]?.AsArray() ?? new JsonArray())
                        zip.CreateEntryFromFile(Path.Combine(root, Str(file, "Path")), Str(file, "Path"));
                    foreach (JsonNode folder in task?["DownloadFolderList"]?.AsArray() ?? new JsonArray())
                        foreach (string file in Directory.GetFiles(Path.Combine(root, Str(folder, "Path")), "*", SearchOption.AllDirectories))
                            zip.CreateEntryFromFile(file, Path.GetRelativePath(root, file).Replace('\\', '/'));
                }
                requestStatus[code] = 5;
            }
            catch (Exception)
            {
                requestStatus[code] = -1;
            }
            return Text("");
        }

        private Reply List(string serverPath)
        {
            string folder = Local(serverPath);
            var files = new JsonArray();
            var folders = new JsonArray();
            if (Directory.Exists(folder))
            {
                foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d))
                    folders.Add(Path.GetFileName(dir));
                foreach (FileInfo file in new DirectoryInfo(folder).GetFiles().OrderBy(f => f.Name))
                    files.Add(new JsonObject { ["name"] = file.Name, ["size"] = file.Length.ToString(), ["modifyTime"] = Time(file.LastWriteTime) });
            }
            return Json(new JsonObject { ["files"] = files, ["folders"] = folders });
        }

        private Reply MarkExisting(JsonNode task, Func<JsonNode, bool> exists)
        {
            JsonNode copy = task?.DeepClone() ?? new JsonObject();
            foreach (JsonNode asset in copy["AssetFileList"]?.AsArray() ?? new JsonArray())
                asset["IsExist"] = exists(asset);
            return Json(copy);
        }

        private Reply File(string relative)
        {
            string file = Local(relative);
            return System.IO.File.Exists(file) ? new Reply { Body = System.IO.File.ReadAllBytes(file), ContentType = "image/png" } : null;
        }

        private bool IsZip(string relative)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(Local(relative)))
                    return zip.Entries.Count >= 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool Delete(string relative)
        {
            string path = Local(relative);
            if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
            else if (Directory.Exists(path)) Directory.Delete(path, true);
            else return false;
            return true;
        }

        private bool Move(string from, string to, bool copy)
        {
            string source = Local(from), target = Local(to);
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to) || (!System.IO.File.Exists(source) && !Directory.Exists(source)))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(target.TrimEnd('/')));
            if (System.IO.File.Exists(source))
            {
                if (copy) System.IO.File.Copy(source, target, true); else System.IO.File.Move(source, target, true);
            }
            else if (copy)
            {
                foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    string dest = Path.Combine(target, Path.GetRelativePath(source, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    System.IO.File.Copy(file, dest, true);
                }
            }
            else Directory.Move(source.TrimEnd('/'), target.TrimEnd('/'));
            return true;
        }

        /// <summary>
        /// A server path in the data folder: "working/..." and the other top folders as they are,
        /// anything else inside the user's own working folder.
        /// </summary>
        private string Local(string serverPath)
        {
            string relative = (serverPath ?? "").Replace('\\', '/').Trim('/');
            string[] tops = { "working", "uploaded", "download", "clientErrorLog" };
            if (!tops.Any(t => relative == t || relative.StartsWith(t + "/")))
                relative = $"working/{AccountName}/{relative}";
            string full = Path.GetFullPath(Path.Combine(data, relative));
            if (!full.StartsWith(data))
                throw new InvalidOperationException("path outside the data folder");
            return full;
        }

        private static string MediaName(string serverPath)
        {
            return Path.GetFileName((serverPath ?? "").Replace('\\', '/').TrimEnd('/'));
        }

        private long UsedMB()
        {
            string working = Path.Combine(data, "working", AccountName);
            return Directory.GetFiles(working, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) / 1048576;
        }

        private static Reply Page(JsonArray rows, Dictionary<string, string> p)
        {
            int.TryParse(p.GetValueOrDefault("recordstartindex"), out int start);
            if (!int.TryParse(p.GetValueOrDefault("recordendindex"), out int end) || end <= start) end = rows.Count;
            var page = new JsonArray(rows.Skip(start).Take(end - start).Select(r => r.DeepClone()).ToArray());
            return Json(new JsonObject { ["TotalRows"] = rows.Count.ToString(), ["Rows"] = page });
        }

        private static Reply Codes(params (string value, string display)[] codes)
        {
            return Json(new JsonArray(codes.Select(c => (JsonNode)new JsonObject { ["codeValue"] = c.value, ["codeDisplay"] = c.display }).ToArray()));
        }

        /// <summary>
        /// Parameters from the query and a form-style body: the client sends "a=b&amp;c=d" both as
        /// form data and as "JSON", and may join a second "?" after the token.
        /// </summary>
        private static Dictionary<string, string> Params(string query, string body)
        {
            var result = new Dictionary<string, string>();
            string text = (query ?? "").TrimStart('?') + "&" + (body.TrimStart().StartsWith("{") || body.TrimStart().StartsWith("[") ? "" : body);
            foreach (string pair in text.Split('&', '?'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) result[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return result;
        }

        private static JsonNode ParseJson(string body)
        {
            try
            {
                return body.TrimStart().StartsWith("{") || body.TrimStart().StartsWith("[") ? JsonNode.Parse(body) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Str(JsonNode node, string name)
        {
            JsonNode value = node is JsonObject obj ? obj[name] : null;
            if (value == null) return null;
            return value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
        }

        private static string Time(DateTime? time)
        {
            return time?.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private static Reply Json(JsonNode node)
        {
            return Reply.Text(node.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }), "application/json; charset=utf-8");
        }

        private static Reply Text(string text)
        {
            return Reply.Text(text);
        }

        /// <summary>A 1x1 transparent PNG: the stand-in's rendered frame.</summary>
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
    }
}

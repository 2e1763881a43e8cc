using System;
using System.IO;
using System.Xml;
using System.Threading;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class FileDownloaded : MonoBehaviour {
    public enum AppPlatform {
        /// <summary>
        /// 苹果Ios平台
        /// </summary>
        Ios,
        /// <summary>
        ///  安卓平台
        /// </summary>
        Android,
        /// <summary>
        /// 微软Windows平台
        /// </summary>
        Windows
    }
    /// <summary>
    /// 表示下载文件的速度状态
    /// </summary>
    public enum NetSpeedState
    {
        /// <summary>
        /// 开始下载，启动线程
        /// </summary>
        Start,
        /// <summary>
        /// 关闭线程
        /// </summary>
        Stop,
        /// <summary>
        /// 下载正在进行
        /// </summary>
        Playing,
        /// <summary>
        /// 下载中断
        /// </summary>
        Default
    }
    public enum State
    {
        OK,
        Update,
        Defect,
        First
    }
    [HeaderAttribute("文件检测状态"), Tooltip("表示本地文件的状态，通过状态判断是否需要下载")]
    public State DownloadedState;
    [HeaderAttribute("登录窗体")]
    public GameObject LoginWindow = null;
    /// <summary>
    /// 当前应用平台
    /// </summary>
    public AppPlatform Platform = AppPlatform.Windows;
    /// <summary>
    /// 当前线程的下载状态
    /// </summary>
    private NetSpeedState netSpeedState = NetSpeedState.Default;
    [HeaderAttribute("下载窗体")]
    public GameObject DownLoadWindow = null;
    //下载完成状态
    private bool IsDownStart = false;
    //最大进度
    private int DownMaxProgress = 0;
    //下载进度
    private int DownProgress = 0;
    //滑块
    public ImageSlider DownLoadProgress = null;
    [NonSerialized]
    public string Message = null;
    [NonSerialized]
    public string NewVersion = string.Empty;
    //下载线程
    private Thread DownThread = null;
    //单文件路径
    private string FilePath = null;
    //当前一秒内的下载量(KB)
    private int SecondDownLoadLength = 0;
    //临时zips.xml
    private string TempZipsPath;
    //运行中文件清单
    private string ZipsPath;
    //实例化
    public static FileDownloaded Init = null;
    /// <summary>
    /// //初始化
    /// </summary>
    void Awake() {
        if (Init == null) {
            Init = this;
        }
        #if UNITY_WEBGL
        Platform = AppPlatform.Windows;
        #elif UNITY_ANDROID
        Platform = AppPlatform.Android;
        #else
        Platform = AppPlatform.Windows;
        #endif
        GlobeClass.App_Type = Platform;
        CleanCache();
    }
    /// <summary>
    /// 获取下载状态
    /// </summary>
    /// <returns></returns>
    public bool GetDownState() {
        return IsDownStart;
    }
    /// <summary>
    /// 非登录方式检测当前场景文件
    /// </summary>
    /// <param name="newVersion">服务器端的版本号</param>
    public void TestingFiles(string newVersion) {
        TempZipsPath = GlobeClass.GetBrand_TempPath() + "/zips.xml";
        ZipsPath = GlobeClass.GetBrand_FilePath() + "/zips.xml";
        FilePath = GlobeClass.GetApp_FilePath();
        NewVersion = newVersion;
        StartCoroutine(ITestingFiles());
    }
    /// <summary>
    /// 检测当前本地文件
    /// </summary>
    /// <returns></returns>
    private IEnumerator ITestingFiles() {
        string LocalVersion = null;
        //判断当前的文件是否需要更新
        if (GetLocalVersion(out LocalVersion)) {
            if (LocalVersion == NewVersion) {
                //如果当前的文件已经是最新的版本了，需要校验一下是否有残缺
                yield return new WaitForThreadedTask(() => {
                    DataHelper SqliteDB = new DataHelper();
                    //找到所有本地的文件
                    Dictionary<string, string> dict = GetLoaclFiles();
                    //加载xml列表
                    XmlDocument doc = new XmlDocument();
                    doc.Load(ZipsPath);
                    XmlNodeList nodes = doc.SelectSingleNode("note").ChildNodes;
                    foreach (XmlNode node in nodes) {
                        if (node.Name == "xml" && !dict.ContainsKey(node.Attributes["title"].Value)) {
                            DownloadedState = State.Defect;
                            break;
                        } else if (node.Name == "scene" && !SqliteDB.ExistsScene(node.Attributes["id"].Value)) {
                            DownloadedState = State.Defect;
                            break;
                        }
                    }
                    SqliteDB.Close();
                }, System.Threading.ThreadPriority.Normal);
            } else {
                DownloadedState = State.Update;
            }
        } else {
            DownloadedState = State.First;
        }
        LoginWindow.SetActive(false);
        switch (DownloadedState)
        {
            //更新
            case State.Update:
                switch (Application.internetReachability) {
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件，是否需要更新？", new string[] { "更新", "跳过" }, UguiMessageButtonStyle.OkAndCanel, (Ubtn) => {
                            switch (Ubtn) {
                                case UguiMessageButton.Ok:
                                    DownZipFile();
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件,是否需要更新？\n(您当前使用的是移动网络，可能会消耗您的流量)", new string[] { "更新", "跳过" }, UguiMessageButtonStyle.OkAndCanel, (Ubtn) => {
                            switch (Ubtn) {
                                case UguiMessageButton.Ok:
                                    DownZipFile();
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.NotReachable:
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件,但当前网络不可用，如果需要更新，请打开网络", new string[] { "返回", "跳过" }, UguiMessageButtonStyle.OkAndCanel, (Ubtn) => {
                            switch (Ubtn) {
                                case UguiMessageButton.Ok:
                                    LoginWindow.SetActive(true);
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                }
                break;
            case State.OK:
                {
                    SceneManager.LoadScene("Main");
                }
                break;
            case State.Defect:
                switch (Application.internetReachability) {
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        UguiMessageBox.Show("提示", "检测到本地文件不全，是否需要继续下载？", new string[] { "下载", "跳过" }, UguiMessageButtonStyle.OkAndCanel, (Ubtn) => {
                            switch (Ubtn) {
                                case UguiMessageButton.Ok:
                                    DownFile();
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        UguiMessageBox.Show("提示", "检测到本地文件不全,是否需要继续下载？\n(您当前使用的是移动网络，可能会消耗您的流量)", new string[] { "下载", "跳过" }, UguiMessageButtonStyle.OkAndCanel, (Ubtn) => {
                            switch (Ubtn) {
                                case UguiMessageButton.Ok:
                                    DownFile();
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.NotReachable:
                        UguiMessageBox.Show("提示", "检测到本地文件不全,但当前网络不可用，如果需要继续下载，请打开网络", new string[] { "返回", "跳过" }, UguiMessageButtonStyle.OkAndCanel, (Ubtn) => {
                            switch (Ubtn) {
                                case UguiMessageButton.Ok:
                                    LoginWindow.SetActive(true);
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                }
                break;
            case State.First:
               switch (Application.internetReachability) {
                   case NetworkReachability.ReachableViaLocalAreaNetwork:
                       DownZipFile();
                       break;
                   case NetworkReachability.ReachableViaCarrierDataNetwork:
                       UguiMessageBox.Show("提示", "需要同步服务器数据，您当前使用的是移动网络，可能会消耗您的流量，是否同步？", new string[] { "同步", "返回" }, UguiMessageButtonStyle.OkAndCanel, (Ubtn) => {
                           switch (Ubtn) {
                               case UguiMessageButton.Ok:
                                   DownZipFile();
                                   break;
                               case UguiMessageButton.Canel:
                                   LoginWindow.SetActive(true);
                                   break;
                           }
                       });
                       break;
                   case NetworkReachability.NotReachable:
                       UguiMessageBox.Show("提示", "需要同步服务器数据，当前网络不可用，请开启网络（建议在Wifi环境下同步）", UguiMessageButtonStyle.Ok, (Ubtn) => {
                           LoginWindow.SetActive(true);
                       });
                       break;
               }
                break;
        }
    }
    /// <summary>
    /// 获取对应平台名称，名称将显示在version.xml中调用不同的链接
    /// </summary>
    /// <returns></returns>
    public string GetPlatform() {
        string platform = string.Empty;
        switch (Platform) {
            case AppPlatform.Ios:
                platform = "iphone";
                break;
            case AppPlatform.Android:
                platform = "androidphone";
                break;
            case AppPlatform.Windows:
                platform = "pc";
                break;
        }
        return platform;
    }
    /// <summary>
    /// 请求服务器上的配置文件
    /// </summary>
    private void DownZipFile() {
        WWWForm wForm = new WWWForm();
        wForm.AddField("a", "rlistxml");
        wForm.AddField("brandid", UserDataHelper.Brand);
        wForm.AddField("username", UserDataHelper.User_Name); 
        wForm.AddField("type", GetPlatform());
        wForm.AddField("panoramic", "true");
        wForm.AddField("appversion", GlobeClass.AppVersion);
        Debug.Log("username:" + UserDataHelper.User_Name + " brandid:" + UserDataHelper.Brand + "  platform:" + GetPlatform() + "  version:" + GlobeClass.AppVersion);
        WWW LoadRequest = new WWW(GlobeClass.NetworkApi, wForm);
        UguiWaitingBox.Show("获取配置文件...", LoadRequest, (WWWResult) => {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error)) {
                if (File.Exists(TempZipsPath)) {
                    File.Delete(TempZipsPath);
                }
                FileStream MyFile = File.Create(TempZipsPath);
                MyFile.Write(WWWResult.bytes, 0, WWWResult.bytes.Length);
                MyFile.Close();
                DataHelper.DeleteAllScene();
                DownFile();
            } else {
                UguiMessageBox.Show("提示","获取配置文件失败，是否需要重试", UguiMessageButtonStyle.OkAndCanel,(Ubtn)=> {
                    switch(Ubtn){
                        case UguiMessageButton.Ok:
                            DownZipFile();
                        break;
                        case UguiMessageButton.Canel:
                            SceneManager.LoadScene("Main");
                        break;
                    }
                });
            }
        }, () => {
            LoginWindow.SetActive(true);
        });
    }
    /// <summary>
    /// 开启下载线程
    /// </summary>
    private void DownFile() {
        Message = "软件初始化";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetNoBackupFlag(Application.persistentDataPath);
        Application.runInBackground = true;
        DownLoadWindow.SetActive(true);
        DownThread = new Thread(DownFileThread);
        DownThread.Start();
    }
    /// <summary>
    /// 下载文件
    /// </summary>
    private void DownFileThread() {
        IsDownStart = true;
        Dictionary<string, string> LocalFileDict = GetLoaclFiles();
        Dictionary<string, string> LocalVersion = null;
        DataHelper.DeleteAllScene();
        DataHelper DBHelper = new DataHelper();
        Dictionary<string, string> LoadFile = new Dictionary<string, string>();
        if (DownloadedState == State.Update || DownloadedState == State.First) {
            LocalVersion = GetLocalFilesVersion();
            if (File.Exists(ZipsPath)) {
                File.Delete(ZipsPath);
            }
            File.Move(TempZipsPath, ZipsPath);
        }
        //加载文件列表
        XmlDocument doc = new XmlDocument();
        doc.Load(ZipsPath);
        //获取节点
        XmlNodeList nodexml = doc.SelectNodes("note/xml");               //获取相应节点对象Mode
        XmlNodeList nodeScene = doc.SelectNodes("note/scene");            //获取相应节点对象Entity

        DownMaxProgress = nodexml.Count + nodeScene.Count + 1;
        Message = "冰清玉洁正在努力下载中";
        //开始计算网速
        netSpeedState = NetSpeedState.Start;
        for (int i = 0; i < nodexml.Count; i++) {
            XmlNode node = nodexml[i];
            string title = node.Attributes["title"].Value;
            if (!IsInsideFilePath(FilePath + "/" + title)) {
                DownProgress++;
                continue;
            }
            if (!LocalFileDict.ContainsKey(title)) {
                string filePath = FilePath + "/" + title;
                DownBigFile(node.Attributes["url"].Value, filePath);
            } else if (!LoadFile.ContainsKey(title)) {
                if (DownloadedState == State.Update && LocalVersion.ContainsKey(title) && LocalVersion[title] != node.Attributes["version"].Value) {
                    string DeleteFilePath = FilePath + "/" + title;
                    //如果版本不一样，直接删除文件后再下载
                    try {
                        File.Delete(DeleteFilePath);
                    }
                    catch {

                    }
                    DownBigFile(node.Attributes["url"].Value, DeleteFilePath);
                }
                LoadFile.Add(title, string.Empty);
            }
            DownProgress++;
        }
        //关闭线网速线程
        netSpeedState = NetSpeedState.Stop;
        Message = "正在更新数据库";
        for (int i = 0; i < nodeScene.Count; i++) {
            InsertScene(DBHelper, nodeScene[i]);
            DownProgress++;
        }
        DBHelper.Close();
        //不需要删除的文件从队列中删除
        foreach (string key in LoadFile.Keys) {
            if (LocalFileDict.ContainsKey(key)) {
                LocalFileDict.Remove(key);
            }
        }
        if (LocalFileDict.Count > 0) {
            foreach (string key in LocalFileDict.Keys) {
                string Temppath = LocalFileDict[key];
                if (File.Exists(Temppath)) {
                    File.Delete(Temppath);
                }
            }
            LocalFileDict.Clear();
        }
        DownProgress++;
    }
    private void InsertScene(DataHelper DBHelper, XmlNode node) {
        try {
            string id = node.Attributes["id"].Value;
            string name = node.Attributes["name"].Value;
            string src = node.Attributes["src"].Value;
            string version = node.Attributes["version"].Value;
            string text = node.Attributes["text"].Value;
            string FunctionSpace = node.Attributes["FunctionSpace"].Value;
            string SpaceStyle = node.Attributes["SpaceStyle"].Value;
            string ProductCate = node.Attributes["ProductCate"].Value;
            string url = node.Attributes["url"].Value;
            string title = node.Attributes["title"].Value;
            string istour = node.Attributes["istour"].Value;
            string usenum = node.Attributes["usenum"].Value;
            string area = node.Attributes["area"].Value;
            string free = node.Attributes["free"].Value;
            DBHelper.InsertScene(id, name, src, version, text, FunctionSpace, SpaceStyle, ProductCate, url, title, istour, usenum, area, free);
        } catch (Exception ex) {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// 计算网速
    /// </summary>
    private void NetSpeed() {
        float speed = SecondDownLoadLength / 1024f;
        if (speed > 1024f) {
            speed = speed / 1024f;
            Message = "冰清玉洁正在努力下载中，当前网速【<color='green'>" + speed.ToString("0.0") + "MB/s</color>】";
        } else {
            if (speed <= 100) {
                Message = "冰清玉洁正在努力下载中，当前网速【<color='red'>" + speed.ToString("0.0") + "KB/s</color>】";
            }
            if (speed > 100 && speed < 500) {
                Message = "冰清玉洁正在努力下载中，当前网速【<color='#FF8300FF'>" + speed.ToString("0.0") + "KB/s</color>】";
            } else if (speed >= 500) {
                Message = "冰清玉洁正在努力下载中，当前网速【<color='green'>" + speed.ToString("0.0") + "KB/s</color>】";
            }
        }
        SecondDownLoadLength = 0;
    }

    private void Update() {
        if (IsDownStart) {
            switch (netSpeedState) {
                case NetSpeedState.Start:
                    netSpeedState = NetSpeedState.Playing;
                    InvokeRepeating("NetSpeed", 1f, 1f);
                    break;
                case NetSpeedState.Stop:
                    CancelInvoke("NetSpeed");
                    netSpeedState = NetSpeedState.Default;
                    break;
                default:
                    break;
            }
            if (DownLoadProgress.MaxValue != DownMaxProgress) {
                DownLoadProgress.MaxValue = DownMaxProgress;
            }
            DownLoadProgress.SliderValue = DownProgress;
            if (DownLoadProgress.MaxValue == DownLoadProgress.SliderValue && DownLoadProgress.MaxValue != 0) {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                Application.runInBackground = false;
                SceneManager.LoadScene("Main");
            }
        }
    }
    /// <summary>
    /// 大数据文件块读取下载
    /// </summary>
    /// <param name="uri">文件所在的url路径</param>
    /// <param name="saveFile">下载的文件存储路径</param>
    private void DownBigFile(string uri, string saveFile) {
        try {
            Debug.Log(uri + "\n" + saveFile);
            string TempFilePath = saveFile + ".tmp";
            int blockSize = 1024 * 512;
            byte[] buffer = new byte[blockSize];
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(uri);
            var response = request.GetResponse();
            // A length of -1 (none sent) is read from the stream as well.
            if (response.ContentLength != 0) {
                request.AddRange(0);
                string Directory = GetDirectoryPath(saveFile);
                if (!System.IO.Directory.Exists(Directory)) {
                    System.IO.Directory.CreateDirectory(Directory);
                }
                Stream socketStream = response.GetResponseStream();
                int size = socketStream.Read(buffer, 0, blockSize);
                FileStream stream = new FileStream(TempFilePath, FileMode.Create);
                while (size > 0) {
                    stream.Write(buffer, 0, size);
                    size = socketStream.Read(buffer, 0, blockSize);
                    SecondDownLoadLength += size;// 当前一秒的文件总长度
                }
                socketStream.Close();
                stream.Close();
                if (File.Exists(TempFilePath)) {
                    if (File.Exists(saveFile)) {
                        File.Delete(saveFile);
                    }
                    File.Move(TempFilePath, saveFile);
                }
            } else {
                File.Create(saveFile).Close();
                response.Close();
            }
        } catch (Exception ex) {
            Debug.Log(ex.Message);
        }
    }

    void OnDestroy() {
        if (DownThread != null) {
            DownThread.Abort();
        }
    }

    #region 工具页面

    #region Ios下设置不备份
#if UNITY_IPHONE
    [DllImport("__Internal")]
    public static extern void addSkipBackupAttributeToItemAtPath(string filePath);
#endif

    private void SetNoBackupFlag(string filePath) {
#if UNITY_IPHONE
        //设置不备份
        addSkipBackupAttributeToItemAtPath(filePath);
#endif

    }
    #endregion


    /// <summary>
    /// 获取当前目录顶级目录路径
    /// </summary>
    /// <param name="filepath">文件当前路径</param>
    /// <returns></returns>
    private string GetDirectoryPath(string filepath) {
        string[] segments = filepath.Split('/');
        //最后一段表示当前的文件名字
        string LastName = segments[segments.Length - 1];
        //前面部分目录表示当前要创建的路径
        return filepath.Replace("/" + LastName, string.Empty);
    }
    /// <summary>
    /// 判断路径是否位于应用文件目录之内
    /// </summary>
    /// <param name="path">要检查的路径</param>
    /// <returns></returns>
    private bool IsInsideFilePath(string path) {
        try {
            string root = Path.GetFullPath(string.IsNullOrEmpty(FilePath) ? "." : FilePath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.Ordinal);
        } catch (Exception ex) {
            Debug.Log(ex.Message);
            return false;
        }
    }
    /// <summary>
    /// 获取当前本地文件
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, string> GetLocalFilesVersion() {
        if (File.Exists(ZipsPath)) {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            XmlDocument doc = new XmlDocument();
            doc.Load(ZipsPath);
            XmlNodeList nodes = doc.SelectNodes("note/xml");                //获取相应节点对象Entity
            foreach (XmlNode node in nodes) {
                try {
                    dict.Add(node.Attributes["title"].Value, node.Attributes["version"].Value);
                }
                catch (Exception ex) {
                    Debug.Log("GetLocalFilesVersion:" + ex.Message);
                }
            }
            return dict;
        }
        return new Dictionary<string, string>();
    }
    /// <summary>
    /// 获取本地文件清单的版本号
    /// </summary>
    /// <param name="version"></param>
    /// <returns></returns>
    private bool GetLocalVersion(out string version) {
        if (File.Exists(ZipsPath)) {
            XmlDocument doc = new XmlDocument();
            doc.Load(ZipsPath);
            XmlNode node = doc.SelectSingleNode("note");
            version = node.Attributes["version"] != null ? node.Attributes["version"].Value : string.Empty;
            return true;
        }
        version = string.Empty;
        return false;
    }
    /// <summary>
    /// 获取本地已有的文件
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, string> GetLoaclFiles() {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        string PlanPath = FilePath + "/" + UserDataHelper.Brand;
        string ScenePath = FilePath + "/scene";
        string HelpPath = FilePath + "/help";
        string UserPath = FilePath + "/user/" + UserDataHelper.User_Name;
        if (Directory.Exists(PlanPath)) {
            FileInfo[] files = new DirectoryInfo(PlanPath).GetFiles("*", SearchOption.AllDirectories);
            foreach (FileInfo file in files) {
                if (file.Name != "zips.xml") {
                    string key = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                    dict.Add(key, file.FullName);
                }
            }
        }
        if (Directory.Exists(ScenePath)) {
            FileInfo[] files = new DirectoryInfo(ScenePath).GetFiles();
            foreach (FileInfo file in files) {
                //忽略掉unity3d
                if (file.Extension != ".unity3d" && file.Extension != ".hx") {
                    string key = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                    dict.Add(key, file.FullName);
                }
            }
        }
        if (Directory.Exists(HelpPath)) {
            FileInfo[] files = new DirectoryInfo(HelpPath).GetFiles();
            foreach (FileInfo file in files) {
                string key = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                dict.Add(key, file.FullName);
            }
        }
        if (Directory.Exists(UserPath)) {
            FileInfo[] files = new DirectoryInfo(UserPath).GetFiles();
            foreach (FileInfo file in files) {
                string key = file.FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                dict.Add(key, file.FullName);
            }
        }
        return dict;
    }

    /// <summary>
    /// 清理App缓存的文件
    /// </summary>
    public void CleanCache() {
        FileInfo[] Files = new DirectoryInfo(Application.temporaryCachePath).GetFiles("*", SearchOption.AllDirectories);
        foreach (FileInfo file in Files) {
            try {
                File.Delete(file.FullName);
            } catch {
            }
        }
    }
    /// <summary>
    /// 删除文件夹为空的文件
    /// </summary>
    /// <param name="path">当前文件夹路径</param>
    private void DeleteEmptyDirectory(string path) {
        string[] Dirs = System.IO.Directory.GetDirectories(path);
        for (int i = 0; i < Dirs.Length; i++) {
            DeleteEmptyDirectory(Dirs[i]);
        }
        try {
            System.IO.Directory.Delete(path);
        } catch {
        }
    }


    #endregion
}

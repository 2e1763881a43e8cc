using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

/// <summary>
/// 场景下载列表：列出场景表中的场景，下载场景文件到 GlobeClass.GetScene_Path()/&lt;scene_number&gt;.unity3d。
/// 窗口来自 Resources/UI/DownSceneList，第一次使用时创建。
/// </summary>
public class DownSceneController : MonoBehaviour
{
    private static DownSceneController init;
    /// <summary>
    /// 实例化
    /// </summary>
    public static DownSceneController Init
    {
        get
        {
            // Unity's overloaded == treats a destroyed instance as null, so the window is
            // recreated if it was destroyed.
            if (init == null)
            {
                GameObject list = Instantiate(Resources.Load("UI/DownSceneList")) as GameObject;
                list.name = "DownSceneList";
                init = list.GetComponent<DownSceneController>();
            }
            return init;
        }
    }

    /// <summary>
    /// 下载窗口
    /// </summary>
    public GameObject Window;
    /// <summary>
    /// 场景列表
    /// </summary>
    public Transform List;
    /// <summary>
    /// 列表项模板（子物体 SceneNumber、State 为 Text，DownBtn 为 Button，其子物体 Text 为按钮文字）
    /// </summary>
    public GameObject ItemBase;
    /// <summary>
    /// 提示信息
    /// </summary>
    public Text MessageText;

    //正在下载的场景编号
    private List<string> Downloading = new List<string>();

    /// <summary>
    /// 显示场景下载列表
    /// </summary>
    public void ShowDownSceneList()
    {
        Window.SetActive(true);
        MessageText.text = string.Empty;
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Destroy only takes effect at the end of the frame, so the children are detached now to
        // keep the old rows out of the list and out of List.Find by name.
        List.DetachChildren();

        DataTable table = DataHelper.SelectDataBase("select id,scene_number,scene_version,scene_url from scenelist order by id desc");
        if (table == null || table.Rows.Count == 0)
        {
            MessageText.text = "暂无场景";
            return;
        }
        foreach (DataRow row in table.Rows)
        {
            string number = row["scene_number"].ToString();
            string version = row["scene_version"].ToString();
            string url = row["scene_url"].ToString();
            GameObject item = Instantiate(ItemBase) as GameObject;
            item.name = number;
            item.transform.SetParent(List, false);
            item.transform.Find("SceneNumber").GetComponent<Text>().text = number;
            // number, version and url are declared inside the loop, so each button's lambda keeps
            // the values of its own row.
            item.transform.Find("DownBtn").GetComponent<Button>().onClick.AddListener(() => DownLoad(number, version, url));
            item.SetActive(true);
            ShowState(item, number, version);
        }
    }

    /// <summary>
    /// 关闭列表，正在进行的下载继续
    /// </summary>
    public void Close()
    {
        Window.SetActive(false);
    }

    /// <summary>
    /// 本地场景文件：0 未下载，1 已下载，2 有更新
    /// </summary>
    private int GetState(string number, string version)
    {
        string path = GetScenePath(number);
        if (!File.Exists(path))
        {
            return 0;
        }
        // The local version is read from the downloaded file's bytes through
        // PressData.ByteToStruct. Any mismatch with the table, whether older or newer, counts as
        // an update.
        return PressData.ByteToStruct(File.ReadAllBytes(path)).Version == version ? 1 : 2;
    }

    private void ShowState(GameObject item, string number, string version)
    {
        Text state = item.transform.Find("State").GetComponent<Text>();
        Button btn = item.transform.Find("DownBtn").GetComponent<Button>();
        Text btnText = item.transform.Find("DownBtn/Text").GetComponent<Text>();
        // A running download takes precedence over the file check, because the file has not been
        // written yet.
        if (Downloading.Contains(number))
        {
            state.text = "下载中...";
            btnText.text = "下载中";
            btn.interactable = false;
            return;
        }
        switch (GetState(number, version))
        {
            case 1:
                state.text = "已下载";
                btnText.text = "已下载";
                btn.interactable = false;
                break;
            case 2:
                state.text = "有更新";
                btnText.text = "更新";
                btn.interactable = true;
                break;
            default:
                state.text = "未下载";
                btnText.text = "下载";
                btn.interactable = true;
                break;
        }
    }

    private void RefreshItem(string number, string version)
    {
        // Rows are found by name, which ShowDownSceneList sets to the scene number, so after a
        // rebuild the new row with that name is the one updated.
        ShowState(List.Find(number).gameObject, number, version);
    }

    private string GetScenePath(string number)
    {
        return GlobeClass.GetScene_Path() + "/" + number + ".unity3d";
    }

    private void DownLoad(string number, string version, string url)
    {
        Downloading.Add(number);
        RefreshItem(number, version);
        StartCoroutine(IDownLoad(number, version, url));
    }

    private IEnumerator IDownLoad(string number, string version, string url)
    {
        MessageText.text = "正在下载 " + number;
        WWW LoadFile = new WWW(url);
        yield return LoadFile;
        if (string.IsNullOrEmpty(LoadFile.error))
        {
            File.WriteAllBytes(GetScenePath(number), LoadFile.bytes);
            MessageText.text = number + " 下载完成";
        }
        else
        {
            MessageText.text = number + " 下载失败：" + LoadFile.error;
        }
        // The number is removed only after the request finishes, on success or failure, so the
        // button comes back with the new state.
        LoadFile.Dispose();
        Downloading.Remove(number);
        RefreshItem(number, version);
    }
}

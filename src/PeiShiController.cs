/*
 * Builds the scene-browsing filter panel and refreshes a ScenePage list whenever a filter changes.
 * On start, LoadSceneType turns the scene-type XML nodes into toggles for function spaces and
 * styles. Each toggle's object name is the node id, and the change handlers later copy that name
 * into the matching filter field. A filter change goes through LoadSceneList, which queries
 * DataHelper with all current filters, while a non-empty search box goes through SelectSceneList
 * instead. Both pass their DataTable to LoadSceneItem, which keeps rows by LoadClass and hands the
 * result to SPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class PeiShiController : MonoBehaviour
{
    /// <summary>
    /// Static so PlanPage can store here the asset bundle it loads when restoring a plan.
    /// </summary>
    public static AssetBundle SceneTemp;
    public ScenePage SPage;
    public RectTransform FunctionList;
    public RectTransform SpaceStyleList;
    public RectTransform ProductCateList;
    public InputField SelectTextBox;
    public GameObject MoreIcon;//点击查看更多列表的图标
    public GameObject StylePanel;//风格选择面板
    /// <summary>
    /// Set in Awake to the first instance created; later instances leave it unchanged.
    /// </summary>
    public static PeiShiController Init;

    /// <summary>
    /// Each filter starts as "all" and is replaced by the name of whichever toggle is switched on;
    /// the value is passed unchanged to DataHelper.
    /// </summary>
    private string FunctionSpace = "all";
    private string SpaceStyle = "all";
    private string ProductCate = "all";
    private string Sort = "New";
    /// <summary>
    /// Chooses which rows LoadSceneItem keeps: "AllScene", "DownLoad" or "Collection"; any other
    /// value gives an empty list.
    /// </summary>
    private string LoadClass = "AllScene";
    /// <summary>
    /// The last search text acted on, so SelectScene can skip a repeated search for the same text.
    /// </summary>
    private string SelectText = string.Empty;
    /// <summary>
    /// Static scene category passed to both DataHelper queries.
    /// </summary>
    public static string SceneType = "0";

    /// <summary>
    /// The 720 filter, set by Change720 and passed only to the filter query.
    /// </summary>
    private bool Is720;


    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(LoadSceneType());
        Resources.UnloadUnusedAssets();
    }

    private IEnumerator LoadSceneType()
    {
        // Scene-type nodes are loaded only when GlobeClass has none yet; later calls reuse the
        // cached GlobeClass.SceneTypeNodes.
        if (GlobeClass.SceneTypeNodes == null)
        {
            GlobeClass.GetSceneType();
        }
        var TypeBase = Resources.Load("PeiShi/TypeBase");

        // Nodes with parentid "0" become function-space toggles and nodes with parentid "1" become
        // style toggles; nodes with other parentid values are skipped.
        foreach (XmlNode node in GlobeClass.SceneTypeNodes)
        {
            if (node.Attributes["parentid"].Value == "0")
            {
                GameObject go = Instantiate(TypeBase) as GameObject;
                // The node id becomes the object name, which FunctionSpaceChange later stores as
                // the filter value.
                go.name = node.Attributes["id"].Value;
                go.transform.FindChild("Label").GetComponent<Text>().text = node.Attributes["name"].Value;
                go.GetComponent<Toggle>().group = FunctionList.GetComponent<ToggleGroup>();
                go.GetComponent<ToggleValueChange>().ValueChange += FunctionSpaceChange;
                // Only the first function-space toggle is switched on, because the list stays
                // empty until SetParent below adds each toggle.
                if (FunctionList.childCount == 0)
                {
                    go.GetComponent<Toggle>().isOn = true;
                }
                go.transform.SetParent(FunctionList, false);
            }
            if (node.Attributes["parentid"].Value == "1")
            {
                GameObject go = Instantiate(Resources.Load("PeiShi/StyleBase")) as GameObject;
                go.name = node.Attributes["id"].Value;
                go.transform.FindChild("Label").GetComponent<Text>().text = node.Attributes["name"].Value;
                go.GetComponent<Toggle>().group = SpaceStyleList.GetComponent<ToggleGroup>();
                go.GetComponent<ToggleValueChange>().ValueChange += SpaceStyleChange;
                go.transform.SetParent(SpaceStyleList, false);
            }
        }
        // Waits one frame before reading the list height, so the children added above can count
        // toward it.
        yield return null;
        // The More icon shows only when the function-space list grows taller than 456 units.
        if (FunctionList.sizeDelta.y > 456)
        {
            MoreIcon.SetActive(true);
        }
        else
        {
            MoreIcon.SetActive(false);
        }
    }
    /// <summary>
    /// 根据输入框的内容进行检索
    /// </summary>
    /// <param name="InputText">文本框</param>
    public void SelectScene(InputField InputText)
    {
        // Does nothing when the text matches the last search, so submitting "sofa" twice runs only
        // one query.
        if (InputText.text != SelectText)
        {
            SelectText = InputText.text;
            // Clearing the box returns to the filter-based list instead of searching for an empty
            // string.
            if (InputText.text == string.Empty)
            {
                LoadSceneList();
            }
            else
            {
                SelectSceneList(InputText.text);
            }
        }
    }
    /// <summary>
    /// 显示场景样式选择面板
    /// </summary>
    public void ShowStylePanel()
    {
        StylePanel.SetActive(true);
    }
    /// <summary>
    /// 隐藏场景样式选择面板
    /// </summary>
    public void HideStylePanel()
    {
        StylePanel.SetActive(false);
    }
    /// <summary>
    /// 切换720条件
    /// </summary>
    /// <param name="Tog"></param>
    public void Change720(Toggle Tog)
    {
        // The normal color of the toggle's ColorAnim follows its state: white when on, black when
        // off.
        if (Tog.isOn)
        {
            Tog.GetComponent<ColorAnim>().NormalColor = Color.white;
        }
        else
        {
            Tog.GetComponent<ColorAnim>().NormalColor = Color.black;
        }
        Is720 = Tog.isOn;
        LoadSceneList();
    }
    /// <summary>
    /// 切换排序方法
    /// </summary>
    /// <param name="Tog">排序方法</param>
    public void SortChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The active toggle is made non-interactable so clicking it again cannot turn it off.
            // It becomes clickable again once another toggle in its group takes over. The filter
            // handlers below all follow the same pattern.
            Tog.interactable = false;
            // The toggle's object name is the sort key passed to both DataHelper queries.
            Sort = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 显示设置场景类型页面的帮助信息
    /// </summary>
    public void Help_Click()
    {
        HelpController.HelpShow("PeizhuanHelp");
    }
    /// <summary>
    /// 切换功能空间添加条件
    /// </summary>
    /// <param name="Tog"></param>
    public void FunctionSpaceChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            // Stores the node id that LoadSceneType gave this toggle as its name.
            FunctionSpace = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 切换空间风格添加条件
    /// </summary>
    /// <param name="Tog"></param>
    public void SpaceStyleChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            SpaceStyle = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 切换产品类别
    /// </summary>
    /// <param name="Tog"></param>
    public void ProductCateChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            ProductCate = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 切换加载列表类型，（全部场景、已下载场景、收藏场景）
    /// </summary>
    /// <param name="Tog"></param>
    public void LoadClassChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            LoadClass = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    private void LoadSceneList()
    {
        // Any filter change discards a typed search. The box and SelectText are both reset, so
        // typing the old text again runs a new search.
        if (SelectTextBox != null)
        {
            SelectTextBox.text = string.Empty;
            SelectText = string.Empty;
        }
        DataTable table = DataHelper.SelectSceneByTypeAndStyle(FunctionSpace, SpaceStyle, ProductCate, Is720, Sort, SceneType);
        LoadSceneItem(table);
    }

    private void SelectSceneList(string text)
    {
        // Text search passes only the sort order and SceneType. The function-space, style, product
        // and 720 filters do not apply here, but LoadClass still does in LoadSceneItem.
        DataTable table = DataHelper.SelectSceneByText(text, Sort, SceneType);
        LoadSceneItem(table);
    }

    private void LoadSceneItem(DataTable table)
    {
        ArrayList Scenes = new ArrayList();
        // Every case copies the same seven columns into a SceneInformation; the cases differ only
        // in which rows they keep.
        switch (LoadClass)
        {
            //全部场景
            case "AllScene":
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string SceneId = table.Rows[i]["id"].ToString();
                    string SceneNumber = table.Rows[i]["scene_number"].ToString();
                    string SceneImage = table.Rows[i]["scene_image"].ToString();
                    string ScenePath = table.Rows[i]["scene_path"].ToString();
                    // This local string holds the row's scene_istour value and hides the Is720
                    // field inside this block.
                    string Is720 = table.Rows[i]["scene_istour"].ToString();
                    string SceneSize = table.Rows[i]["scene_area"].ToString();
                    string SceneText = table.Rows[i]["scene_text"].ToString();
                    Scenes.Add(new SceneInformation(SceneId, SceneNumber, SceneImage, ScenePath, Is720, SceneSize, SceneText));
                }
                break;
            //已下载的项目
            case "DownLoad":
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // A row counts as downloaded only if its scene_path exists as a file under
                    // GlobeClass.GetApp_FilePath().
                    if ((System.IO.File.Exists(GlobeClass.GetApp_FilePath() + "/" + table.Rows[i]["scene_path"].ToString())))
                    {
                        string SceneId = table.Rows[i]["id"].ToString();
                        string SceneNumber = table.Rows[i]["scene_number"].ToString();
                        string SceneImage = table.Rows[i]["scene_image"].ToString();
                        string ScenePath = table.Rows[i]["scene_path"].ToString();
                        string Is720 = table.Rows[i]["scene_istour"].ToString();
                        string SceneSize = table.Rows[i]["scene_area"].ToString();
                        string SceneText = table.Rows[i]["scene_text"].ToString();
                        Scenes.Add(new SceneInformation(SceneId, SceneNumber, SceneImage, ScenePath, Is720, SceneSize, SceneText));
                    }
                }
                break;
            //已收藏的列表
            case "Collection":
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    string SceneId = table.Rows[i]["id"].ToString();
                    string SceneNumber = table.Rows[i]["scene_number"].ToString();
                    string SceneImage = table.Rows[i]["scene_image"].ToString();
                    string ScenePath = table.Rows[i]["scene_path"].ToString();
                    string Is720 = table.Rows[i]["scene_istour"].ToString();
                    string SceneSize = table.Rows[i]["scene_area"].ToString();
                    string SceneText = table.Rows[i]["scene_text"].ToString();
                    // Keeps only rows whose id is contained in SPage.CollectionTable.
                    if (SPage.CollectionTable.Contains(SceneId))
                    {
                        Scenes.Add(new SceneInformation(SceneId, SceneNumber, SceneImage, ScenePath, Is720, SceneSize, SceneText));
                    }
                }
                break;

        }
        // Type is assigned before SetItems, so the page already holds the matching list type when
        // the items arrive.
        SPage.Type = LoadClass;
        SPage.SetItems(Scenes);
    }

    public void ShowDownList()
    {
        // Delegates to the DownSceneController instance held in its static Init.
        DownSceneController.Init.ShowDownSceneList();
    }
}

/*
 * Fills pooled list cells from SceneInformation rows for the base list. SetItem writes the number
 * and size texts, shows the cell and starts loading the thumbnail from the app's file folder,
 * while ClearItem blanks the cell and hides it. The cell's name doubles as a tag holding the scene
 * id, so a thumbnail that finishes after the cell was reused for another scene is dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 场景模板列表（PeiShiController.SPage）。每个格子显示一条 SceneInformation：
/// 子物体 SceneImage（Image）、SceneNumber（Text）、SceneText（Text）。
/// </summary>
public class ScenePage : PageListBase
{
    /// <summary>
    /// 列表类型：AllScene、DownLoad 或 Collection
    /// </summary>
    public string Type = "AllScene";
    /// <summary>
    /// 收藏的场景（键为场景 id）
    /// </summary>
    public Hashtable CollectionTable = new Hashtable();

    public override void ClearItem(GameObject Item)
    {
        // Resetting the name also makes any thumbnail still loading for this cell fail the id
        // check in LoadImage.
        Item.name = "SceneBase";
        SetText(Item, "SceneNumber", string.Empty);
        SetText(Item, "SceneText", string.Empty);
        Item.transform.Find("SceneImage").GetComponent<Image>().sprite = null;
        Item.SetActive(false);
    }

    public override void SetItem(GameObject Item, object Data)
    {
        SceneInformation scene = (SceneInformation)Data;
        // 格子名为场景 id
        Item.name = scene.Id;
        SetText(Item, "SceneNumber", "编号：" + scene.SceneNumber);
        SetText(Item, "SceneText", "尺寸：" + scene.SceneText);
        Item.SetActive(true);
        if (!string.IsNullOrEmpty(scene.SceneImage))
        {
            StartCoroutine(LoadImage(Item, scene.Id, GlobeClass.GetApp_FilePath() + "/" + scene.SceneImage));
        }
    }

    private IEnumerator LoadImage(GameObject Item, string id, string path)
    {
        WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(path));
        yield return LoadTexture;
        // 加载期间格子可能已经换成别的场景
        if (string.IsNullOrEmpty(LoadTexture.error) && Item.name == id)
        {
            Item.transform.Find("SceneImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 200, 200);
        }
    }
}

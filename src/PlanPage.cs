/*
 * Shows saved plans as a paged list built on PageListBase, with each item named "id*name" so the
 * click handlers can find its plan. SetPageOrItems fills the visible slots in a coroutine that
 * loads each plan's SceneImage.jpg as a thumbnail. Deleting an item shifts the later slots up and
 * loads one new item into the last slot. Restoring a plan first checks that its scene file is
 * downloaded and its version matches the database. It then loads the bundle into
 * PeiShiController.SceneTemp and opens the scene additively.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.IO;

public class PlanPage : PageListBase
{
    /// <summary>
    /// Path of the last image handed to ShareController by SharePlanImage.
    /// </summary>
    public string ShareImagePath;
    public override void AdaptiveScreen()
    {
        // Row count is the scaled screen height, minus both vertical offsets and 120, divided into
        // rows of 110. For example, height 1080 with offsets -100 and 50 gives (1080 - 100 - 50 -
        // 120) / 110 = 7.36, floored to 7.
        pageItems = Mathf.FloorToInt((UICanvesScaler.GetScaleHeight() - Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - 120) / 110);
    }

    public override void ClearItem(GameObject Item)
    {
        // Returns a slot to a hidden, empty state with the placeholder name "object".
        Item.SetActive(false);
        Item.name = "object";
        Item.transform.Find("PlanNumber").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("SceneNumber").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("PlanTime").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("PlanImage").GetComponent<Image>().sprite = null;
    }

    //向左滑动切换
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 900 units left and invokes Complete when the tween ends.
        List.GetComponent<RectTransform>().DOLocalMoveX(-900, AnimSpeed)
          .OnComplete(() =>
              {
                  Complete();
              }
             );
    }

    //向右滑动切换
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Mirrors the next-page slide, moving the list 900 units right before invoking Complete.
        List.GetComponent<RectTransform>().DOLocalMoveX(900, AnimSpeed)
         .OnComplete(() =>
            {
                Complete();
            }
            );
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        StartCoroutine("ILoadItems", Items);
    }

    private IEnumerator ILoadItems(ArrayList Items)
    {
        WWW LoadTexture = null;
        // Item i goes into slot GameObjectItems[i], so Items must hold no more entries than there
        // are slots.
        for (int i = 0; i < Items.Count;i++ )
        {
            PlanItem plan = (PlanItem)Items[i];
            LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(plan.Plan_Path + "/SceneImage.jpg"));
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                // Scales the thumbnail to a height of 90 and keeps its aspect ratio; a 1600x900
                // image becomes 160x90.
                int width = Mathf.FloorToInt(LoadTexture.texture.width * 90 / (float)LoadTexture.texture.height);
                GameObjectItems[i].transform.Find("PlanImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, width, 90);
            }
            else
            {
                // A failed image load is only logged; the slot still gets its name and texts and
                // becomes visible.
                Debug.Log(LoadTexture.error);
            }
            LoadTexture.Dispose();
            // Delete_Click, RestorePlan and SharePlanImage split this "id*name" string on '*' and
            // read the second part. If a plan name holds another '*', only the text before it is
            // read.
            GameObjectItems[i].name = plan.Plan_Id + "*" + plan.Plan_Name;
            // Plan numbers follow slot position, so item i shows i + 1.
            GameObjectItems[i].transform.Find("PlanNumber").GetComponent<Text>().text = "方案：" + (i + 1).ToString();
            GameObjectItems[i].transform.Find("SceneNumber").GetComponent<Text>().text = plan.Scene_Number;
            GameObjectItems[i].transform.Find("PlanTime").GetComponent<Text>().text = plan.Plan_Time;
            GameObjectItems[i].SetActive(true);
        }
        LoadTexture = null;
        // ColliderGamgObject, when present, is hidden after the loop has filled the slots.
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
        Resources.UnloadUnusedAssets();
    }

    public void Delete_Click(GameObject Item)
    {
        // Deletion runs only after the user confirms in the message box.
        UguiMessageBox.Show("提示", "您确定要删除该方案吗", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                string PlanName = Item.name.Split('*')[1];
                // The plan is looked up before it is deleted, so its folder path is still
                // available afterwards.
                int index = GetIndexInItems(Item);
                PlanItem MyItem = (PlanItem)Items[index];
                // Files are removed only after UserDataHelper reports the plan deleted. On failure
                // the item and its folder stay, and an error is shown.
                if (UserDataHelper.DeletePlan(PlanName))
                {
                    string PlanPath = MyItem.Plan_Path;
                    if (Directory.Exists(PlanPath))
                    {
                        // The recursive delete removes the whole plan folder, including
                        // SceneImage.jpg.
                        Directory.Delete(PlanPath, true);
                    }
                    DeleteItem(Item);
                }
                else
                {
                    UguiMessageBox.Show("提示", "删除方案失败，请重试");
                }
                Resources.UnloadUnusedAssets();
            }
        });
       
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        // For the first item, the slot is simply cleared.
        ClearItem(Item);
    }

    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        // From the deleted slot onward, each slot copies the next slot's name, texts and sprite
        // while ItemsIndex is inside Items. The last slot instead loads Items[ItemsIndex] afresh,
        // and once ItemsIndex passes the end, the current slot is cleared and the loop stops. With
        // 5 slots and index 1, slots 1-3 copy from 2-4 and slot 4 loads from Items.
        for (var i = index; i < pageItems; i++)
        {
            if (ItemsIndex < Items.Count)
            {
                if (i < pageItems - 1)
                {
                    GameObjectItems[i].name = GameObjectItems[i + 1].name;
                    GameObjectItems[i].transform.Find("PlanNumber").GetComponent<Text>().text = GameObjectItems[i + 1].transform.Find("PlanNumber").GetComponent<Text>().text;
                    GameObjectItems[i].transform.Find("SceneNumber").GetComponent<Text>().text = GameObjectItems[i + 1].transform.Find("SceneNumber").GetComponent<Text>().text;
                    GameObjectItems[i].transform.Find("PlanTime").GetComponent<Text>().text = GameObjectItems[i + 1].transform.Find("PlanTime").GetComponent<Text>().text;
                    GameObjectItems[i].transform.Find("PlanImage").GetComponent<Image>().sprite = GameObjectItems[i + 1].transform.Find("PlanImage").GetComponent<Image>().sprite;
                    GameObjectItems[i].SetActive(true);
                }
                else
                {
                    StartCoroutine(IDeleteUpdateItems(ItemsIndex));
                }
            }
            else
            {
                ClearItem(GameObjectItems[i]);
                break;
            }
            ItemsIndex++;
        }
        
    }

    private IEnumerator IDeleteUpdateItems(int ItemIndex)
    {
        

        PlanItem plan = (PlanItem)Items[ItemIndex];
        // Texts are set first and the thumbnail follows a frame later, so the slot appears before
        // its image loads.
        GameObjectItems[pageItems - 1].name = plan.Plan_Id + "*" + plan.Plan_Name;
        // The last slot's number is pageItems, matching its position.
        GameObjectItems[pageItems - 1].transform.Find("PlanNumber").GetComponent<Text>().text = "方案：" + pageItems.ToString();
        GameObjectItems[pageItems - 1].transform.Find("SceneNumber").GetComponent<Text>().text = plan.Scene_Number;
        GameObjectItems[pageItems - 1].transform.Find("PlanTime").GetComponent<Text>().text = plan.Plan_Time;
        GameObjectItems[pageItems - 1].SetActive(true);

        yield return null;

        WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(plan.Plan_Path + "/SceneImage.jpg"));
        yield return LoadTexture;
        // If the image fails to load, the slot keeps the sprite it already had.
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            int width = Mathf.FloorToInt(LoadTexture.texture.width * 90 / (float)LoadTexture.texture.height);
            GameObjectItems[pageItems - 1].transform.Find("PlanImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, width, 90);
        }
        LoadTexture.Dispose();

    }

    public void RestorePlan(GameObject Item)
    {
        string scenenum = Item.transform.Find("SceneNumber").GetComponent<Text>().text;
        // A plan can be restored only if its scene file, named after the scene number plus
        // ".unity3d", is already in GlobeClass.GetScene_Path().
        if (File.Exists(GlobeClass.GetScene_Path() + "/" + scenenum + ".unity3d"))
        {
            string PlanName = Item.name.Split('*')[1];
            // The plan name is stored in PlanController's static fields before the scene load
            // starts.
            PlanController.IsLoadPlan = true;
            PlanController.LoadPlanName = PlanName;
            UguiWaitingBox.Show("加载中...");
            StartCoroutine(LoadScene(scenenum));
        }
        else
        {
            UguiMessageBox.Show("提示", "您尚未下载该方案所需的场景，请去下载");
        }
    }

    private IEnumerator LoadScene(string scenenum)
    {
        using (WWW LoadFile = new WWW("file://" + GlobeClass.EscapeURL(GlobeClass.GetScene_Path() + "/" + scenenum + ".unity3d")))
        {
            yield return LoadFile;
            if (string.IsNullOrEmpty(LoadFile.error))
            {
                // The file bytes are turned into a MySceneFile, whose Version and AbByte are read
                // below.
                MySceneFile msf = PressData.ByteToStruct(LoadFile.bytes);
                System.Data.DataTable table = DataHelper.SelectSceneBySceneNumber(scenenum);
                string SceneVersion = string.Empty;
                // With exactly one database row, the file must match that row's scene_version.
                // Otherwise the file's own version is used, so the check below passes.
                if (table.Rows.Count == 1)
                {
                    SceneVersion = table.Rows[0]["scene_version"].ToString();
                }
                else
                {
                    SceneVersion = msf.Version;
                }
                if (msf.Version == SceneVersion)
                {
                    // The bundle is kept in the static PeiShiController.SceneTemp, and the current
                    // scene's name is saved in GlobeClass.HideScene before the new scene is added.
                    PeiShiController.SceneTemp = AssetBundle.LoadFromMemory(msf.AbByte);
                    GlobeClass.OpenSceneName = scenenum;
                    GlobeClass.HideScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                    // Without a single row for the scene, its size is left empty.
                    GlobeClass.OpenSceneSize = table.Rows.Count == 1 ? table.Rows[0]["scene_text"].ToString() : string.Empty;
                    // Additive loading keeps the current scene open alongside the restored one.
                    yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scenenum, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                }
                else
                {
                    UguiWaitingBox.Close();
                    UguiMessageBox.Show("提示", "该场景文件已经更新，无法还原方案！");
                }
            }
            else
            {
                UguiWaitingBox.Close();
                // On a read error, the waiting box is closed and the WWW error text is shown.
                UguiMessageBox.Show("提示", LoadFile.error);
            }
        }
    }

    public void SharePlanImage(GameObject Item)
    {
        string PlanName = Item.name.Split('*')[1];
        // Every item with a matching name is shared; with duplicate names, ShareImagePath ends on
        // the last match.
        for (int i = 0; i < Items.Count; i++)
        {
            PlanItem item = (PlanItem)Items[i];
            if (item.Plan_Name == PlanName)
            {
                ShareImagePath = item.Plan_Path +"/SceneImage.jpg";
                ShareController.CreatShare(ShareImagePath);
            }
        }
    }

}

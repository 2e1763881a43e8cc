/*
 * Lists the user's saved VR panoramas as a two-column paged grid built on PageListBase, and lets
 * each entry be viewed, shared or deleted. Start reads VRList.xml into UserVRData records for
 * SetItems, and the base class drives SetItem, ClearItem, the page animations and the delete
 * callbacks. Each grid object is named after its record Id, and the click handlers use that name
 * to find the record's folder and its XML node.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System.Xml;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public class UserVRPage : PageListBase
{
    /// <summary>
    /// Start sets this path, and the delete and upload handlers reload and save this same file.
    /// </summary>
    private string XmlPath = string.Empty;
    public float ParentPadding;
    public override void AdaptiveScreen()
    {
        GridLayoutGroup GridLayoutGroup = List.GetComponent<GridLayoutGroup>();
        // Height left for the grid is the scaled screen height minus this panel's top and bottom
        // offsets and ParentPadding.
        float ContentHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - ParentPadding;
        int LineNumber = Mathf.FloorToInt(ContentHeight / (GridLayoutGroup.cellSize.y + GridLayoutGroup.spacing.y));
        // A further row fits when the leftover exceeds one cell, because the last row needs no
        // trailing spacing. For example, with cell 200, spacing 20 and height 650, floor(650/220)
        // gives 2 rows using 440; the 210 left holds a cell, so there are 3 rows.
        if ((ContentHeight - (GridLayoutGroup.cellSize.y + GridLayoutGroup.spacing.y) * LineNumber) > GridLayoutGroup.cellSize.y)
        {
            LineNumber += 1;
        }
        // Two columns means a page holds twice the row count, so 3 rows give 6 items.
        pageItems = LineNumber * 2;
        // Sizes the grid to exactly two cells wide and LineNumber rows tall, with spacing only
        // between cells, plus padding.
        float width = GridLayoutGroup.cellSize.x * 2 + GridLayoutGroup.spacing.x + GridLayoutGroup.padding.left + GridLayoutGroup.padding.right;
        float height = LineNumber * GridLayoutGroup.cellSize.y + (LineNumber - 1) * GridLayoutGroup.spacing.y + GridLayoutGroup.padding.top + GridLayoutGroup.padding.bottom;
        List.sizeDelta = new Vector2(width, height);
    }

    void Start()
    {
        XmlPath = GlobeClass.GetUser_VRPath() + "/VRList.xml";
        // Without the list file the page gets no items, because SetItems is never called.
        if (!File.Exists(XmlPath))
            return;
        XmlDocument Xml = new XmlDocument();
        Xml.Load(XmlPath);
        XmlNodeList XmlList = Xml.SelectNodes("note/VR");
        ArrayList ItemsVal = new ArrayList();
        // Walks the nodes from last to first, so the record appended most recently is listed
        // first.
        for (int i = XmlList.Count - 1; i >= 0; i--)
        {
            string id = XmlList[i].Attributes["id"].Value;
            string sceneNumber = XmlList[i].Attributes["title"].Value;
            string time = XmlList[i].Attributes["time"].Value;
            string url = XmlList[i].Attributes["url"].Value;
            // The thumbnail comes from Image.jpg inside the folder named by the record's id.
            string image = GlobeClass.GetUser_VRPath() + "/" + id + "/Image.jpg";
            ItemsVal.Add(new UserVRData(id, sceneNumber, time, image, url));
        }
        SetItems(ItemsVal);
    }
    public override void ClearItem(GameObject Item)
    {
        // Resets the pooled object to a placeholder name and blank content, so a hidden slot keeps
        // no record Id.
        Item.name = "VRBase";
        Item.transform.FindChild("VRImage").GetComponent<Image>().sprite = null;
        Item.transform.FindChild("Title").GetComponent<Text>().text = string.Empty;
        Item.SetActive(false);
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the grid 1000 units left over AnimSpeed, then invokes Complete so the base class
        // can continue the page change. ProPageAnimation does the same to the right.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed).OnComplete(() =>
            {
                Complete();
            });
    }
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed).OnComplete(() =>
        {
            Complete();
        });
    }
    public override void SetItem(GameObject ItemObject, object ItemData)
    {
        UserVRData Data = (UserVRData)ItemData;
        // The object name carries the record Id, and Delete_Click, Share_Click and ShowVR_Click
        // rely on it.
        ItemObject.name = Data.Id;
        // Element 0 is used as the style and element 1 as the room type in the caption.
        string[] StyleAndType = DataHelper.GetSceneStyleAndType(Data.SceneNumber);
        string Style = StyleAndType[0];
        string SceneType = StyleAndType[1];
        ItemObject.transform.FindChild("Title").GetComponent<Text>().text =
           "编号：" + Data.SceneNumber + "\n风格：" + Style + "\n空间：" + SceneType + "\n创建时间：" + Data.CreatTime;
        ItemObject.transform.FindChild("VRImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(Data.Image, true);
        ItemObject.SetActive(true);
    }
    public void Delete_Click(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要删除该VR记录吗", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton MessageButton) =>
        {
            if (MessageButton == UguiMessageButton.Ok)
            {
                try
                {
                    // The record folder is removed before the XML entry. Any exception in these
                    // steps shows the failure message and skips DeleteItem.
                    Directory.Delete(GlobeClass.GetUser_VRPath() + "/" + Item.name, true);

                    XmlDocument Xml = new XmlDocument();
                    Xml.Load(XmlPath);
                    XmlNode RootNode = Xml.SelectSingleNode("note");
                    XmlNodeList XmlList = Xml.SelectNodes("note/VR");
                    // Removes only the first matching VR node found from the end, then saves the
                    // file.
                    for (int i = XmlList.Count - 1; i >= 0; i--)
                    {
                        if (XmlList[i].Attributes["id"].Value == Item.name)
                        {
                            RootNode.RemoveChild(XmlList[i]);
                            break;
                        }
                    }
                    Xml.Save(XmlPath);
                    DeleteItem(Item);
                }
                catch
                {
                    UguiMessageBox.Show("提示", "删除失败");
                }
            }
        });
    }
    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        ClearItem(GameObjectItems[index]);
        // Moves the cleared object behind all others, so the items after it shift up one cell.
        GameObjectItems[index].transform.SetAsLastSibling();
        // Rebuilds the slot array from the child order, so GameObjectItems[i] again matches the
        // i-th visible cell.
        for (int i = 0; i < pageItems; i++)
        {
            GameObjectItems[i] = List.GetChild(i).gameObject;
        }

        // The freed last slot receives the record at ItemsIndex + (pageItems - index - 1). For
        // example, with 6 per page, index 2 and ItemsIndex 8 this is 11, which is filled only when
        // Items has more than 11 entries; otherwise that cell stays hidden.
        if (ItemsIndex + (pageItems - index - 1) < Items.Count)
        {
            IDeleteUpdateItems(ItemsIndex + (pageItems - index - 1));
        }
    }

    private void IDeleteUpdateItems(int ItemIndex)
    {
        UserVRData Data = (UserVRData)Items[ItemIndex];
        GameObjectItems[pageItems - 1].name = Data.Id;
        string[] StyleAndType = DataHelper.GetSceneStyleAndType(Data.SceneNumber);
        string Style = StyleAndType[0];
        string SceneType = StyleAndType[1];
        GameObjectItems[pageItems - 1].transform.FindChild("Title").GetComponent<Text>().text =
           "编号：" + Data.SceneNumber + "\n风格：" + Style + "\n空间：" + SceneType + "\n创建时间：" + Data.CreatTime;
        GameObjectItems[pageItems - 1].transform.FindChild("VRImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(Data.Image, true);
        GameObjectItems[pageItems - 1].SetActive(true);
    }
    public void Share_Click(GameObject Item)
    {
        UserVRData Data = (UserVRData)Items[GetIndexInItems(Item)];
        // A stored Url means the record is shared directly; otherwise the six faces are uploaded
        // first and the share happens only on success.
        if (Data.Url != string.Empty)
        {
            ShareController.CreatShare(Data.Url, Data.Image, Data.SceneNumber);
        }
        else
        {
            UpLoadFiles(Data, GlobeClass.GetUser_VRPath() + "/" + Item.name);
        }
    }
    //VR UP
    private void UpLoadFiles(UserVRData VRData, string FilePath)
    {
        // Builds a form with the user, brand, scene number and six cube-face images read from the
        // record folder. A missing image file throws here, before any request is sent.
        WWWForm form = new WWWForm();
        form.AddField("a", "uploadvr");
        form.AddField("userid", UserDataHelper.User_Name);
        form.AddBinaryData("up", File.ReadAllBytes(FilePath + "/Up.jpg"));
        form.AddBinaryData("down", File.ReadAllBytes(FilePath + "/Down.jpg"));
        form.AddBinaryData("left", File.ReadAllBytes(FilePath + "/Right.jpg"));
        form.AddBinaryData("right", File.ReadAllBytes(FilePath + "/Left.jpg"));
        form.AddBinaryData("front", File.ReadAllBytes(FilePath + "/Front.jpg"));
        form.AddBinaryData("back", File.ReadAllBytes(FilePath + "/Back.jpg"));
        form.AddField("brandid", UserDataHelper.Brand);
        form.AddField("scenenumber", VRData.SceneNumber);
        if (UserDataHelper.Role != "5")
        {
            // The paving XML is included for every role except "5".
            form.AddField("paving", Encoding.UTF8.GetString(File.ReadAllBytes(FilePath + "/paving.xml")));
        }
        WWW WWW = new WWW(GlobeClass.NetworkApi, form);

        UguiWaitingBox.Show("上传中...", WWW, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // The reply is split on '*'. A leading -1 carries a message to show, and a leading
                // 1 carries the share URL; any other code does nothing.
                string[] Result = WWWResult.text.Split('*');

                switch (Result[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", Result[1]);
                        break;
                    case "1":
                        XmlDocument Xml = new XmlDocument();
                        Xml.Load(XmlPath);

                        XmlNodeList XmlList = Xml.SelectNodes("note/VR");
                        for (int i = XmlList.Count - 1; i >= 0; i--)
                        {
                            if (XmlList[i].Attributes["id"].Value == VRData.Id)
                            {
                                // Saving the URL on the matching entry lets the next Share_Click
                                // skip the upload.
                                XmlList[i].Attributes["url"].Value = Result[1];
                                break;
                            }
                        }
                        Xml.Save(XmlPath);
                        VRData.Url = Result[1];
                        // UserVRData is a struct, so updating the local copy leaves Items
                        // unchanged; the matching entry is replaced with the updated value
                        // instead.
                        for (int i = 0; i < Items.Count; i++)
                        {
                            UserVRData TempData = (UserVRData)Items[i];
                            if (TempData.Id == VRData.Id)
                            {
                                Items[i] = VRData;
                                break;
                            }
                        }
                        // Shares using ShareLogo.jpg from the record folder rather than the list
                        // thumbnail.
                        ShareController.CreatShare(Result[1], FilePath + "/ShareLogo.jpg", VRData.SceneNumber);
                        break;
                }
            }
            else
            {
                // On a transport error the user may retry, which rebuilds and resends the same
                // form.
                UguiMessageBox.Show("提示", "服务器连接失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                {
                    if (Ubtn == UguiMessageButton.Ok)
                        UpLoadFiles(VRData, FilePath);
                });
            }
        });
    }


    public void ShowVR_Click(GameObject Item)
    {
        string FilePath = GlobeClass.GetUser_VRPath() + "/" + Item.name;
        FloatingController.Hide();
        Texture2D Tex1 = ImageTool.LoadTexture2DByPath(FilePath + "/Front.jpg", true);
        Texture2D Tex2 = ImageTool.LoadTexture2DByPath(FilePath + "/Back.jpg", true);
        Texture2D Tex3 = ImageTool.LoadTexture2DByPath(FilePath + "/Up.jpg", true);
        Texture2D Tex4 = ImageTool.LoadTexture2DByPath(FilePath + "/Down.jpg", true);
        Texture2D Tex5 = ImageTool.LoadTexture2DByPath(FilePath + "/Left.jpg", true);
        Texture2D Tex6 = ImageTool.LoadTexture2DByPath(FilePath + "/Right.jpg", true);

        // Clamp stops each face from sampling its opposite edge, which would show seams where the
        // skybox faces meet.
        Tex1.wrapMode = TextureWrapMode.Clamp;
        Tex2.wrapMode = TextureWrapMode.Clamp;
        Tex3.wrapMode = TextureWrapMode.Clamp;
        Tex4.wrapMode = TextureWrapMode.Clamp;
        Tex5.wrapMode = TextureWrapMode.Clamp;
        Tex6.wrapMode = TextureWrapMode.Clamp;

        // Each face texture goes to the child renderer of the same name in the SkyBox prefab.
        GameObject SkyBox = Instantiate(Resources.Load("UserVR/SkyBox")) as GameObject;
        SkyBox.name = "SkyBox";
        SkyBox.transform.position = Vector3.zero;
        SkyBox.transform.FindChild("Front").GetComponent<MeshRenderer>().material.mainTexture = Tex1;
        SkyBox.transform.FindChild("Back").GetComponent<MeshRenderer>().material.mainTexture = Tex2;
        SkyBox.transform.FindChild("Up").GetComponent<MeshRenderer>().material.mainTexture = Tex3;
        SkyBox.transform.FindChild("Down").GetComponent<MeshRenderer>().material.mainTexture = Tex4;
        SkyBox.transform.FindChild("Left").GetComponent<MeshRenderer>().material.mainTexture = Tex5;
        SkyBox.transform.FindChild("Right").GetComponent<MeshRenderer>().material.mainTexture = Tex6;

        GameObject Panoramic = Instantiate(Resources.Load("UserVR/Panoramic")) as GameObject;
        Panoramic.name = "Panoramic";
        Panoramic.transform.position = Vector3.zero;
        // Hands the skybox to the controller so that CloseVR can destroy it along with the
        // panoramic object.
        Panoramic.GetComponent<UserVRController>().Sky = SkyBox;

        // The UI camera and canvas, like FloatingController above, stay hidden until
        // UserVRController.CloseVR turns them back on.
        MainMenuController.Init.UICanvas.worldCamera.gameObject.SetActive(false);
        MainMenuController.Init.UICanvas.gameObject.SetActive(false);
    }
}

/*
 * Builds a product picker UI from the menu XML in GlobeClass.ProductMenuNodes and the product
 * table in GlobeClass.Products. It has a first-level row of menu toggles, a second-level list you
 * can drill down through, and a product list that coroutines fill one item per frame. A menu is
 * shown only when some product under it belongs to the current scene's mode set; ShowMenus holds
 * that result, computed once at start. Picking a leaf menu sets XilieName and lists its products.
 * Picking a product loads its full image into TextureController and passes it to whichever of the
 * combination, cut or Pinhua modes is active. A listing stops adding items once XilieName or
 * SelectIndex changes, and the BJQMode toggle swaps textures on tagged scene objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

public class LoadProduct : MonoBehaviour
{
    /// <summary>
    /// Panel holding the first-level menu; it is hidden while XiLie2 is shown and shown again by
    /// BackProXilie.
    /// </summary>
    public GameObject XiLie1;
    /// <summary>
    /// Container for the first-level toggles; its ToggleGroup makes them exclusive. Child 0 is read
    /// after building to choose the menu listed at start.
    /// </summary>
    public RectTransform XiLie1List;
    /// <summary>
    /// Container for product items. Its parent's parent must carry the ScrollRect and
    /// ScrollViewGrid that the listing coroutines disable, reset and re-enable.
    /// </summary>
    public RectTransform ProductList;
    public GameObject XiLie2;
    /// <summary>
    /// Container for second-level toggles, emptied and rebuilt each time a menu with children is
    /// opened.
    /// </summary>
    public RectTransform XiLie2List;
    /// <summary>
    /// Id of the menu whose items the product list currently shows, or "ZDYHP"/"ZJBDX" for the
    /// saved-image lists. Running listing coroutines compare against it after every yield, so
    /// changing it ends them.
    /// </summary>
    [NonSerialized]
    public string XilieName;
    /// <summary>
    /// Toggle whose value selects between the TouGuangImage and PuTieImage textures in
    /// BJQMode_ChangeValue.
    /// </summary>
    public Toggle BJQMode;
    [NonSerialized]
    public bool SetBJQDefault = false;
    /// <summary>
    /// Set in Awake so other scripts can reach this component statically; with several instances
    /// the last one to wake wins.
    /// </summary>
    public static LoadProduct LoadProductObject;
    /// <summary>
    /// parentid shared by all first-level menu nodes; it also marks the top when BackProXilie
    /// climbs the tree.
    /// </summary>
    public string XiLie1Pid = "6";
    /// <summary>
    /// Menu id whose children the second-level list currently shows, starting at XiLie1Pid.
    /// </summary>
    private string XiLiePid = string.Empty;
    /// <summary>
    /// Type of the last product chosen; only "public" lets the combination and Pinhua modes take
    /// the texture, and the repeat-click branch of GetBigProduct reuses the stored value.
    /// </summary>
    public string ProductType = "public";
    /// <summary>
    /// Used as a set of menu ids that have at least one product in the current scene; the values
    /// are always empty.
    /// </summary>
    private Dictionary<string, string> ShowMenus = new Dictionary<string, string>();
    // Raised by each search. A listing started before it stops adding items to the search results.
    private int SelectIndex = 0;
    /// <summary>
    /// One-shot filter. When not empty, the next GetProduct lists only the product with this Id and
    /// then clears it.
    /// </summary>
    public static string ProductId = string.Empty;
    void Awake()
    {
        // Assigned in Awake rather than Start so scripts reading LoadProductObject in their own
        // Start find it already set.
        LoadProductObject = this;
    }

    void Start()
    {
        // Runs once per component, so ShowMenus is filled only once for the scene that is open at
        // that time.
        CreatXiLie1();
    }

    private void CreatXiLie1()
    {
        // Resets drill-down state to the root before the first-level menu is built.
        XiLiePid = this.XiLie1Pid;
        StartCoroutine(GetXiLie1());
    }

    public string GetChildMenu(string id)
    {
        // Follows the first child in document order at each level down to a leaf. Example: if 6
        // has first child 10 and 10 has first child 15 with no children, GetChildMenu("6") returns
        // "15".
        string newID = string.Empty;
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                newID = GetChildMenu(node.Attributes["tid"].Value);
                break;
            }
        }
        // An id with no child nodes stays as it is, so a leaf returns itself.
        if (newID == string.Empty)
        {
            newID = id;
        }
        return newID;
    }

    private string GetTypeByID(string id)
    {
        // Returns the protype attribute of the node whose tid matches, or an empty string when no
        // node matches.
        string type = string.Empty;
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == id)
            {
                type = node.Attributes["protype"].Value;
                break;
            }
        }
        return type;
    }

    private IEnumerator GetXiLie1()
    {
        // Menu and product content must be loaded before the scans below read ProductMenuNodes and
        // Products.
        GlobeClass.SetProductMenuAndContent();
        //遍历菜单，找出可显示的目录id集合。
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == this.XiLie1Pid && node.Attributes["prodiy"].Value == "0") // prodiy 等于0或等于1表示产品在菜单。
            {
                // Fills ShowMenus for this top-level menu and every descendant that has products,
                // so the loop below and GetXiLie2 can filter by membership.
                GetHaveProductMenu(node.Attributes["tid"].Value);
            }
        }

        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == this.XiLie1Pid && node.Attributes["prodiy"].Value == "0" && ShowMenus.ContainsKey(node.Attributes["tid"].Value) ) // prodiy 等于0或等于1表示产品在菜单。
            {
                GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
                product.name = node.Attributes["tid"].Value;
                product.GetComponent<RectTransform>().FindChild("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
                product.GetComponent<Toggle>().group = XiLie1List.GetComponent<ToggleGroup>();
                product.GetComponent<RectTransform>().SetParent(XiLie1List);
                product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                product.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                product.GetComponent<Toggle>().isOn = false;
                product.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie1_Click);
                // Creates one toggle per frame to spread instantiation cost over several frames.
                yield return null;
            }
        }

        // The ZDYHP entry is always appended after the menu toggles, and it uses CreatZDYHP
        // instead of XiLie1_Click.
        GameObject ZDYHP = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
        ZDYHP.name = "ZDYHP";
        ZDYHP.GetComponent<RectTransform>().FindChild("Label").GetComponent<Text>().text = "组合";
        ZDYHP.GetComponent<Toggle>().group = XiLie1List.GetComponent<ToggleGroup>();
        ZDYHP.GetComponent<RectTransform>().SetParent(XiLie1List);
        ZDYHP.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        ZDYHP.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        ZDYHP.GetComponent<Toggle>().isOn = false;
        ZDYHP.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(CreatZDYHP);

        // The first child is the first menu toggle, or the ZDYHP toggle if no menu qualified. Its
        // deepest first descendant is listed without turning the toggle on, and GetChildMenu does
        // not check ShowMenus.
        string id = XiLie1List.GetChild(0).name;
        XilieName = GetChildMenu(id);
        yield return StartCoroutine(GetProduct(XilieName));
    }

    //遍历菜单，找出可显示的目录。
    private void GetHaveProductMenu(string id)
    {
        // Direct children of id, collected first so the recursion below sees a complete list.
        List<string> ChildMenu = new List<string>();
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                ChildMenu.Add(node.Attributes["tid"].Value);
            }
        }
        if (ChildMenu.Count > 0)
        {
            for (int i = 0; i < ChildMenu.Count; i++)
            {
                // Once id is in ShowMenus the short-circuit skips the MenuHaveProduct scan for the
                // remaining children. Every child is still visited so its own subtree gets marked.
                if (!ShowMenus.ContainsKey(id) && MenuHaveProduct(ChildMenu[i]))
                {
                    ShowMenus.Add(id, string.Empty);
                }
                GetHaveProductMenu(ChildMenu[i]);
            }
        }
        else
        {
            // Leaf case: a menu counts only if a product in the open scene's mode set names it as
            // ParentId. Products directly under a menu that has children are not checked, and
            // without a mode entry for the scene nothing is marked.
            if(GlobeClass.ProductInMode.ContainsKey(GlobeClass.OpenSceneName))
            {
                Dictionary<string, string> modeDictionary = GlobeClass.ProductInMode[GlobeClass.OpenSceneName];
                foreach (string key in modeDictionary.Keys)
                {
                    if (GlobeClass.Products.ContainsKey(key))
                    {
                        ProductData data = GlobeClass.Products[key];
                        if (data.ParentId == id)
                        {
                            // The ContainsKey guard prevents Dictionary.Add from throwing when a
                            // leaf id is reached again.
                            if (!ShowMenus.ContainsKey(id))
                            {
                                ShowMenus.Add(id, string.Empty);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    //判断菜单下是否有指定组的产品。
    private bool MenuHaveProduct(string id)
    {
        // Depth-first search returning true on the first leaf with a matching product; like
        // GetHaveProductMenu it ignores products attached to non-leaf menus.
        List<string> ChildMenu = new List<string>();
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                ChildMenu.Add(node.Attributes["tid"].Value);
            }
        }
        if (ChildMenu.Count > 0)
        {
            for (int i = 0; i < ChildMenu.Count; i++)
            {
                if (MenuHaveProduct(ChildMenu[i]))
                {
                    return true;
                }
            }
        }
        else
        {
            if (GlobeClass.ProductInMode.ContainsKey(GlobeClass.OpenSceneName))
            {
                Dictionary<string, string> modeDictionary = GlobeClass.ProductInMode[GlobeClass.OpenSceneName];
                foreach (string key in modeDictionary.Keys)
                {
                    if (GlobeClass.Products.ContainsKey(key))
                    {
                        ProductData data = GlobeClass.Products[key];
                        if (data.ParentId == id)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // Reached when no child subtree has a product, when the leaf has no matching product, or
        // when the scene has no mode entry.
        return false;
    }

    private void XiLie1_Click(Toggle Tog)
    {
        // Only the transition to on does work; turning off just re-enables the toggle.
        if (Tog.isOn)
        {
            if (!IsHaveMenuTwo(Tog.name))
            {
                // Disables the selected leaf toggle so it cannot be clicked again while its
                // listing runs; the else branch below re-enables it when another toggle in the
                // group takes over.
                Tog.interactable = false;
                XilieName = Tog.name;
                StartCoroutine(GetProduct(XilieName));
            }
            else
            {
                XiLiePid = Tog.name;
                // A menu with children opens them in the second-level panel and does not list
                // products itself.
                CreatXiLie2(XiLiePid); //二级菜单
                // Reset to off so no first-level toggle stays selected for a menu that only opens
                // a submenu.
                Tog.isOn = false;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    //判断是否存在二级菜单
    private bool IsHaveMenuTwo(string id)
    {
        // True when any node names id as parentid, meaning the menu has a submenu.
        bool SF = false;
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                SF = true;
                break;
            }
        }
        return SF;
    }

    private void CreatXiLie2(string id)
    {
        // Replaces the first-level panel with the second-level one; BackProXilie does the reverse.
        XiLie1.gameObject.SetActive(false);
        XiLie2.gameObject.SetActive(true);
        StartCoroutine(GetXiLie2(id));
    }

    private IEnumerator GetXiLie2(string id)
    {
        // ClearList detaches the old toggles at once, but Destroy finishes only at the end of the
        // frame, so the yield lets them go before new ones are made.
        ClearList(XiLie2List);
        yield return null;

        // Scrolls the rebuilt list back to its start.
        XiLie2List.anchoredPosition = new Vector2(0, 0);

        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            // Same filter as the first level: prodiy "0" and listed in ShowMenus, with id as
            // parentid.
            if (node.Attributes["parentid"].Value == id && node.Attributes["prodiy"].Value == "0" && ShowMenus.ContainsKey(node.Attributes["tid"].Value))
            {
                GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
                product.name = node.Attributes["tid"].Value;
                product.GetComponent<RectTransform>().FindChild("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
                product.GetComponent<Toggle>().group = XiLie2List.GetComponent<ToggleGroup>();
                product.GetComponent<RectTransform>().SetParent(XiLie2List);
                product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                product.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                product.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie2_Click);
                yield return null;
            }
        }
    }

    //产品系列二级菜单产品点击事件
    private void XiLie2_Click(Toggle Tog)
    {
        // Same rules as XiLie1_Click. A child that has its own children replaces this list with
        // them, so repeated clicks go one level deeper each time, with XiLiePid tracking the shown
        // parent.
        if (Tog.isOn)
        {
            if (!IsHaveMenuTwo(Tog.name))
            {
                Tog.interactable = false;
                XilieName = Tog.name;
                StartCoroutine(GetProduct(XilieName));
            }
            else
            {
                XiLiePid = Tog.name;
                CreatXiLie2(XiLiePid); //二级菜单
                Tog.isOn = false;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    //得到产品菜单的Pid
    private string GetXiliePid(string id)
    {
        // Returns the parentid of the node with the given tid, or XiLie1Pid when no node matches.
        string XilieID = this.XiLie1Pid;

        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == id)
            {
                XilieID = node.Attributes["parentid"].Value;
                break;
            }
        }
        return XilieID;
    }

    //产品系列返回按钮OnClick事件
    public void BackProXilie()
    {
        // Climbs one level. Example with XiLie1Pid "6" and path 6→10→15: while XiLiePid is "15",
        // back shows the children of 10; back again finds parent "6", hides XiLie2 and shows
        // XiLie1.
        string lastid = GetXiliePid(XiLiePid);
        XiLiePid = lastid;
        if (lastid == XiLie1Pid)
        {
            XiLie2.SetActive(false);
            XiLie1.SetActive(true);
        }
        else
        {
            CreatXiLie2(lastid);
        }
    }

    private void CreatZDYHP(Toggle Tog)
    {
        // Same toggle pattern as XiLie1_Click, except the list comes from image files saved in the
        // ZDYHP folder.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            XilieName = Tog.name;
            // A missing folder only shows a reminder message box, and the current product list is
            // kept.
            if (Directory.Exists(GlobeClass.GetZDYHP_Path()))
            {
                // Started by name, so it must stay a coroutine method on this component called
                // GetZDYHP.
                StartCoroutine("GetZDYHP");
            }
            else
            {
                UguiMessageBox.Show("提醒", "您还未保存组合方案", UguiMessageButtonStyle.Ok);
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void RefreshZDYHP()
    {
        // Setting XilieName first keeps the staleness check in GetZDYHP passing.
        XilieName = "ZDYHP";
        StartCoroutine("GetZDYHP");
    }

    private IEnumerator GetZDYHP()
    {
        // The grid helper is switched off while the list is rebuilt.
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        yield return null;
        DirectoryInfo dir = new DirectoryInfo(GlobeClass.GetZDYHP_Path());
        FileInfo[] images = dir.GetFiles(); //获取目录下的所有文件
        WWW LoadTexture = null;
        // Captures the search counter without raising it, so only a later search, not this
        // listing, can end it.
        int index = SelectIndex;
        if (images.Length > 0)
        {
            ClearList(ProductList);
            foreach (FileInfo file in images)
            {
                // Only files whose extension is exactly ".jpg" or ".png" become items; the
                // comparison is case-sensitive, and a folder without such files ends with an empty
                // list and no message.
                if (file.Extension == ".jpg" || file.Extension == ".png")
                {
                    LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(file.FullName));
                    yield return LoadTexture;
                    // A file that fails to load is skipped and the loop goes on.
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        // Stops adding items once the user has switched away from the combination
                        // list or searched while the file was loading.
                        if (XilieName == "ZDYHP" && index == SelectIndex)
                        {
                            GameObject go = Instantiate(Resources.Load("Prefabs/ZDYHPProduct")) as GameObject;
                            // The item is named by the file name; DeleteZDYHP_Click and
                            // GetBigZDYHP rebuild the path from this name.
                            go.name = file.Name;
                            Texture2D Tex = LoadTexture.texture;
                            // Builds the item thumbnail at 100 by 100 through
                            // GlobeClass.CreatSprite.
                            go.GetComponent<RectTransform>().FindChild("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(Tex, 100, 100);
                            go.GetComponent<RectTransform>().SetParent(ProductList);
                            go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                            go.GetComponent<Toggle>().isOn = false;
                            go.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                            go.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(ZDYHP_Click);
                            go.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();
                            go.GetComponent<RectTransform>().FindChild("DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteZDYHP_Click);
                            Tex = null;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // Yields once per file, image or not, so the folder is processed across several
                // frames.
                yield return null;
            }
            LoadTexture = null;
            // Frees textures that the loop no longer references, including the last WWW result.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            // The folder exists but is empty, so the message is shown and the old list is cleared.
            UguiMessageBox.Show("提醒", "您还未保存组合方案", UguiMessageButtonStyle.Ok);
            ClearList(ProductList);
        }
    }

    /// <summary>
    /// 组合铺贴点击事件
    /// </summary>
    /// <param name="Tog"></param>
    private void ZDYHP_Click(Toggle Tog)
    {
        // Only turning an item on loads it; turning it off does nothing.
        if (Tog.isOn)
        {
            StartCoroutine(GetBigZDYHP(Tog.name));
        }
    }

    private IEnumerator GetBigZDYHP(string fileName)
    {
        // Deselects whatever UIController marks as selected before the new texture is applied.
        if (UIController.UIObject.IsSelect != null)
        {
            UIController.UIObject.IsSelect.isOn = false;
        }
        // Saved combination images count as "public", so the bottom mode buttons become usable
        // again.
        ProductType = "public";
        IsPublic(true);
        // The name key is a fixed prefix plus the file name up to its first dot, e.g. "plan.png"
        // gives the prefix followed by "plan". A match means this image is already loaded, so it
        // goes to the else branch and is not read again.
        if (TextureController.UserTexture.SelectTextureName != "组合铺贴@" + fileName.Split('.')[0])
        {
            WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(GlobeClass.GetZDYHP_Path() + "/" + fileName));
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                int w = LoadTexture.texture.width;
                int h = LoadTexture.texture.height;
                TextureController.UserTexture.SelectTextureName = "组合铺贴@" + fileName.Split('.')[0];
                // The texture is registered at twice its pixel size, e.g. 300×200 becomes 600×400.
                TextureController.UserTexture.SetSelectTexture(GlobeClass.ApplyTextureByTexture(LoadTexture.texture), w * 2, h * 2); //组合铺贴产品变大一倍
                CombinationClass.CmbObject.IsChangedTexture = true;
                // Dispatch priority: in combination mode a message refuses the texture, otherwise
                // cut mode receives it, otherwise Pinhua mode applies it; with none active it only
                // stays selected.
                if (CombinationClass.CmbObject.IsChangeTexture)
                {
                    UguiMessageBox.Show("提示", "组合的产品不能应用在组合上", UguiMessageButtonStyle.Ok);
                }
                else if (CutController.UserCut.IsCut)
                {
                    CutController.UserCut.GetProduct(TextureController.UserTexture.SelectTexture);
                }
                else if (PinhuaController.UserController.IsChangeTexture)
                {
                    PinhuaController.UserController.ChangeTexture();
                }
                LoadTexture = null;
                Resources.UnloadUnusedAssets();
            }
        }
        else//如果重复点击的是同一个组合产品
        {
            // Repeat click: the texture is already selected, so the same dispatch runs without
            // reloading.
            if (CombinationClass.CmbObject.IsChangeTexture)
            {
                UguiMessageBox.Show("提示", "组合的产品不能应用在组合上", UguiMessageButtonStyle.Ok);
            }
            else if (CutController.UserCut.IsCut)
            {
                CutController.UserCut.GetProduct(TextureController.UserTexture.SelectTexture);
            }
            else if (PinhuaController.UserController.IsChangeTexture)
            {
                PinhuaController.UserController.ChangeTexture();
            }
        }
    }

    private void DeleteZDYHP_Click(Button btn)
    {
        // The delete button sits directly under the list item, whose name is the file name, so the
        // parent's name gives the file path.
        string path = GlobeClass.GetZDYHP_Path() + "/" + btn.transform.parent.name;
        // The file is deleted before the UI item is destroyed.
        File.Delete(path);
        Destroy(btn.transform.parent.gameObject);
        Resources.UnloadUnusedAssets();
    }

    //创建转角波打线目录
    private void CreatZJBDX(Toggle Tog)
    {
        // Works like CreatZDYHP but for the ZJBDX folder and list.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            XilieName = Tog.name;
            if (Directory.Exists(GlobeClass.GetZJBDX_Path()))
            {
                // Started by name; the string must match the GetZJBDX method name.
                StartCoroutine("GetZJBDX");
            }
            else
            {
                UguiMessageBox.Show("提醒", "您还未保存转角波打线方案", UguiMessageButtonStyle.Ok);
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// Same flow as GetZDYHP with the ZJBDX folder, prefab, click handlers and XilieName value
    /// "ZJBDX".
    /// </summary>
    private IEnumerator GetZJBDX()
    {
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        yield return null;
        DirectoryInfo dir = new DirectoryInfo(GlobeClass.GetZJBDX_Path());
        FileInfo[] images = dir.GetFiles(); //获取目录下的所有文件
        WWW LoadTexture = null;
        int index = SelectIndex;
        if (images.Length > 0)
        {
            ClearList(ProductList);
            foreach (FileInfo file in images)
            {
                if (file.Extension == ".jpg" || file.Extension == ".png")
                {
                    LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(file.FullName));
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        // Ends the listing once the user has chosen another menu or searched while
                        // the file was loading.
                        if (XilieName == "ZJBDX" && index == SelectIndex)
                        {
                            GameObject go = Instantiate(Resources.Load("Prefabs/ZJBDXProduct")) as GameObject;
                            go.name = file.Name;
                            Texture2D Tex = LoadTexture.texture;
                            // Unlike the ZDYHP list, the sprite covers the whole texture with its
                            // pivot at the bottom-left corner.
                            go.GetComponent<RectTransform>().FindChild("ProductImage").GetComponent<Image>().sprite = Sprite.Create(Tex, new Rect(0, 0, Tex.width, Tex.height), new Vector2(0, 0));
                            go.GetComponent<RectTransform>().SetParent(ProductList);
                            go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                            go.GetComponent<Toggle>().isOn = false;
                            go.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                            go.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(ZJBDX_Click);
                            go.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();
                            go.GetComponent<RectTransform>().FindChild("DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteZJBDX_Click);
                            Tex = null;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                yield return 0;
            }
            LoadTexture = null;
            Resources.UnloadUnusedAssets();
        }
        else
        {
            UguiMessageBox.Show("提醒", "您还未保存转角波打线方案", UguiMessageButtonStyle.Ok);
            ClearList(ProductList);
        }
    }

    //标记于无组合铺贴
    private void IsPublic(bool Public)
    {
        // Enables the bottom middle panel and the four mode buttons for "public" products, or
        // disables them otherwise.
        if (Public)
        {
            UIController.UIObject.BottomMiddle.SetActive(true);
            UIController.UIObject.BottomList.FindChild("Convention").GetComponent<Button>().interactable = true;
            UIController.UIObject.BottomList.FindChild("Irregular").GetComponent<Button>().interactable = true;
            UIController.UIObject.BottomList.FindChild("Combination").GetComponent<Button>().interactable = true;
            UIController.UIObject.BottomList.FindChild("Pinhua").GetComponent<Button>().interactable = true;
        }
        else
        {
            UIController.UIObject.BottomMiddle.SetActive(false);
            UIController.UIObject.BottomList.FindChild("Convention").GetComponent<Button>().interactable = false;
            UIController.UIObject.BottomList.FindChild("Irregular").GetComponent<Button>().interactable = false;
            UIController.UIObject.BottomList.FindChild("Combination").GetComponent<Button>().interactable = false;
            UIController.UIObject.BottomList.FindChild("Pinhua").GetComponent<Button>().interactable = false;
            // Also cancels the Irregular, Pinhua and Combination modes, so a non-public product
            // cannot stay applied through a mode that was open before.
            UIController.UIObject.Irregular_Canel();
            UIController.UIObject.Pinhua_Canel();
            UIController.UIObject.Combination_Canel();
        }
    }

    //转角波打线点击事件
    private void ZJBDX_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            if (UIController.UIObject.IsSelect != null)
            {
                UIController.UIObject.IsSelect.isOn = false;
            }
            ProductType = "public";
            IsPublic(true);
            // The full image is not read from disk; the item's thumbnail texture is used as the
            // source.
            Texture2D preview = Tog.GetComponent<RectTransform>().FindChild("ProductImage").GetComponent<Image>().sprite.texture;
            int w = preview.width;
            int h = preview.height;
            // Copies the pixels into a new RGB24 texture with mipmaps, trilinear filtering,
            // anisotropy 16 and a negative mip bias so it stays sharper at a distance; RGB24 drops
            // any alpha.
            Texture2D ChangeTexture = new Texture2D(w, h, TextureFormat.RGB24, true);
            ChangeTexture.anisoLevel = 16;
            ChangeTexture.mipMapBias = -1.5f;
            ChangeTexture.filterMode = FilterMode.Trilinear;
            Color[] pix = preview.GetPixels(0, 0, w, h);
            ChangeTexture.SetPixels(pix);
            ChangeTexture.Apply();
            // Clearing the name means the next product or ZDYHP click never matches it, so those
            // always reload their texture.
            TextureController.UserTexture.SelectTextureName = string.Empty;
            TextureController.UserTexture.SetSelectTexture(ChangeTexture, w, h);
            preview = null;
            ChangeTexture = null;
            // There is no cut-mode branch here: combination mode gets the refusal message and
            // Pinhua mode gets the texture.
            if (CombinationClass.CmbObject.IsChangeTexture)
            {
                UguiMessageBox.Show("提示", "组合的产品不能应用在组合上", UguiMessageButtonStyle.Ok);
            }
            else if (PinhuaController.UserController.IsChangeTexture)
            {
                PinhuaController.UserController.ChangeTexture();
            }
            Resources.UnloadUnusedAssets();
        }
    }

    //删除转角波打线指定
    private void DeleteZJBDX_Click(Button btn)
    {
        // Same path rebuild as DeleteZDYHP_Click: the button's parent item is named after the
        // file.
        string path = GlobeClass.GetZJBDX_Path() + "/" + btn.transform.parent.name;
        File.Delete(path);
        Destroy(btn.transform.parent.gameObject);
        Resources.UnloadUnusedAssets();
    }

    public void RefreshZJBDX()
    {
        // Setting XilieName first keeps GetZJBDX's staleness check passing.
        XilieName = "ZJBDX";
        StartCoroutine("GetZJBDX");
    }

    private void ClearList(RectTransform List)
    {
        // Schedules every child for destruction; Destroy runs only at the end of the frame.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching makes childCount zero at once, which GetProduct and GetSelectProduct need,
        // because they count items up to 10 right after clearing.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    private IEnumerator GetProduct(string parentid)
    {
        // Empties the list, stops any scroll motion and returns to the top before refilling.
        ClearList(ProductList);
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        ProductList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        bool IsBreak = false;
        // Captures the search counter; a search started later raises it and ends this listing.
        int index = SelectIndex;
        foreach (string key in GlobeClass.Products.Keys)
        {
            ProductData data = GlobeClass.Products[key];
            // In one-product mode parentid only controls the delete handler. The stale check and
            // the yield are skipped, and the item is added only if its Id is in the open scene's
            // mode set.
            if (ProductId != string.Empty)
            {
                // Indexing ProductInMode here requires an entry for OpenSceneName; unlike the menu
                // scan, there is no ContainsKey check.
                if (data.Id == ProductId && GlobeClass.ProductInMode[GlobeClass.OpenSceneName].ContainsKey(data.Id))
                {
                    string ImagePath = "file://" + GlobeClass.EscapeURL(data.MinImage);
                    GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    //用户自定义产品删除功能
                    if (parentid == GlobeClass.UserProductPid)
                    {
                        // Long-press delete is wired only while the user-product menu is being
                        // listed.
                        ProductObject.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                    }
                    ProductObject.name = data.Id;
                    ProductObject.GetComponent<RectTransform>().FindChild("MainPanel/ProductName").GetComponent<Text>().text = data.Title;
                    // The thumbnail is not loaded here; ImageItem receives the file URL.
                    ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;
                    ProductObject.GetComponent<RectTransform>().SetParent(ProductList);
                    ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    ProductObject.GetComponent<Toggle>().isOn = false;
                    ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();
                    ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
                }
            }
            else if (data.ParentId == parentid && !string.IsNullOrEmpty(data.PuTieImage) && GlobeClass.ProductInMode[GlobeClass.OpenSceneName].ContainsKey(data.Id))
            {
                string ImagePath = "file://" + GlobeClass.EscapeURL(data.MinImage);
                // XilieName can change between yields when the user picks another menu, and
                // SelectIndex when the user searches. This check ends the stale listing instead of
                // adding items to the new one.
                if (parentid == this.XilieName && index == SelectIndex)
                {
                    GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    //用户自定义产品删除功能
                    if (parentid == GlobeClass.UserProductPid)
                    {
                        ProductObject.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                    }
                    ProductObject.name = data.Id;
                    ProductObject.GetComponent<RectTransform>().FindChild("MainPanel/ProductName").GetComponent<Text>().text = data.Title;
                    ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;
                    ProductObject.GetComponent<RectTransform>().SetParent(ProductList);
                    ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    ProductObject.GetComponent<Toggle>().isOn = false;
                    ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();
                    ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
                    // The grid helper is turned on as soon as the tenth item exists, so long lists
                    // become scrollable before the loop ends.
                    if (ProductList.childCount == 10)
                    {
                        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
                    }
                    // One item per frame keeps the UI responsive while a large menu is listed.
                    yield return null;
                }
                else
                {
                    // A stale listing stops without turning the grid back on; the newer listing
                    // handles it.
                    IsBreak = true;
                    break;
                }
            }
        }

        // Short lists that never reached 10 items turn the grid on here. Example: 3 matches get it
        // here, 25 got it at the tenth.
        if (!ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled && !IsBreak)
        {
            ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
        // The one-product filter is cleared after every run, so it affects one listing only.
        ProductId = string.Empty;
    }

    //用户自定义产品删除功能
    private void DeleteProduct(Toggle tog)
    {
        // Asks for confirmation, showing the product's name label; only Ok starts the server
        // delete, and Cancel leaves everything as it was.
        UguiMessageBox.Show("提示", "您确定要删除该产品" + tog.transform.Find("MainPanel/ProductName").GetComponent<Text>().text + "吗", UguiMessageButtonStyle.OkAndCanel, delegate(UguiMessageButton ubtn)
        {
            if (ubtn == UguiMessageButton.Ok)
            {
                StartCoroutine(DeleteUserProductByNetwork(tog.name, tog.gameObject));
            }
        });
    }

    private IEnumerator DeleteUserProductByNetwork(string id, GameObject go)
    {
        yield return null;
        WWWForm message = new WWWForm();
        // Posts the delete action, the product id and the current user name to
        // GlobeClass.NetworkApi.
        message.AddField("a", "delproduct");
        message.AddField("id", id);
        message.AddField("name", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        // Only a transport error is checked; any successful reply goes on to the local cleanup.
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            XmlDocument myXmlDoc = new XmlDocument();
            // With no resolver, loading the XML does not fetch external resources such as DTDs.
            myXmlDoc.XmlResolver = null;
            myXmlDoc.Load(GlobeClass.GetUserProduct_Path() + "/products_content.xml");
            XmlNodeList nodes = myXmlDoc.SelectSingleNode("note").ChildNodes;
            foreach (XmlNode node in nodes)
            {
                // Finds the local record whose cid matches the deleted id; if none matches, no
                // file or item is touched.
                if (node.Attributes["cid"].Value == id)
                {
                    // Removes the image files named by the src and puthumb attributes before the
                    // record itself.
                    File.Delete(GlobeClass.GetUserProduct_Path() + "/" + node.Attributes["src"].Value);
                    File.Delete(GlobeClass.GetUserProduct_Path() + "/" + node.Attributes["puthumb"].Value);
                    myXmlDoc.SelectSingleNode("note").RemoveChild(node);
                    myXmlDoc.Save(GlobeClass.GetUserProduct_Path() + "/products_content.xml");//保存
                    // Reloads the product content so GlobeClass.Products no longer lists the
                    // deleted product.
                    GlobeClass.ResetProductContent();
                    Destroy(go);
                    // Leaving right after RemoveChild matters, because the loop enumerates the
                    // same live child list that was just changed.
                    break;
                }
            }
        }
        else
        {
            Debug.Log(NetworkObject.error);
        }
    }

    public void RefreshUserProduct()
    {
        // Refreshes only when the user-product menu is the one on screen; otherwise the next visit
        // lists it fresh.
        if (XilieName == GlobeClass.UserProductPid)
        {
            StartCoroutine(GetProduct(GlobeClass.UserProductPid));
        }
    }

    //产品列表产品点击事件
    private void Product_Click(Toggle Tog)
    {
        // Only turning an item on loads it.
        if (Tog.isOn)
        {
            StartCoroutine(GetBigProduct(Tog.name));
        }
    }

    private IEnumerator GetBigProduct(string id)
    {
        if (UIController.UIObject.IsSelect != null)
        {
            UIController.UIObject.IsSelect.isOn = false;
        }
        // Loads when the id is unknown or another texture is selected. An unknown id also fails
        // the check below, so that click does nothing.
        if (!GlobeClass.Products.ContainsKey(id) || TextureController.UserTexture.SelectTextureName != GlobeClass.Products[id].Title)
        {
            if (GlobeClass.Products.ContainsKey(id))
            {
                ProductData data = GlobeClass.Products[id];
                // ProductType is stored on the component, so a later repeat click on this product
                // reuses it.
                ProductType = data.ProductType;
                WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.PuTieImage));
                //标记于无组合铺贴
                if (ProductType == "public")
                {
                    IsPublic(true);
                }
                else
                {
                    IsPublic(false);
                }
                // The name and id are set before the yield, so a second click on this item while
                // it loads takes the repeat branch.
                TextureController.UserTexture.SelectTextureName = data.Title;
                TextureController.UserTexture.SelectTextureId = data.Id;
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    int w = LoadTexture.texture.width;
                    int h = LoadTexture.texture.height;
                    // The product is reported to the server only when the current texture is
                    // missing or has a different name than this product's Title.
                    if (TextureController.UserTexture.SelectTexture != null)
                    {
                        if (TextureController.UserTexture.SelectTexture.name != data.Title)
                        {
                            //把产品信息发送至服务器
                            SendMessageToServer.SendProductMessage(id);
                        }
                    }
                    else
                    {
                        //把产品信息发送至服务器
                        SendMessageToServer.SendProductMessage(id);
                    }
                    // Registers the loaded texture at its own pixel size; only the ZDYHP path
                    // doubles the size.
                    TextureController.UserTexture.SetSelectTexture(GlobeClass.ApplyTextureByTexture(LoadTexture.texture), w, h);
                    // Combination and Pinhua modes take only "public" products, while cut mode
                    // takes any. A non-public product in combination mode stays selected without
                    // being applied.
                    if (CombinationClass.CmbObject.IsChangeTexture)
                    {
                        if (ProductType == "public")
                        {
                            CombinationClass.CmbObject.ChangeTexture();
                        }
                    }
                    else if (CutController.UserCut.IsCut)
                    {
                        CutController.UserCut.GetProduct(TextureController.UserTexture.SelectTexture);
                    }
                    else if (PinhuaController.UserController.IsChangeTexture && ProductType == "public")
                    {
                        PinhuaController.UserController.ChangeTexture();
                    }
                }
                LoadTexture = null;
                Resources.UnloadUnusedAssets();
            }
        }
        else//如果重复点击的是同一个产品
        {
            // Repeat click: same dispatch as above with the texture already loaded, using the
            // ProductType stored by the earlier load.
            if (CombinationClass.CmbObject.IsChangeTexture)
            {
                if (ProductType == "public")
                {
                    CombinationClass.CmbObject.ChangeTexture();
                }
            }
            else if (CutController.UserCut.IsCut)
            {
                CutController.UserCut.GetProduct(TextureController.UserTexture.SelectTexture);
            }
            else if (PinhuaController.UserController.IsChangeTexture && ProductType == "public")
            {
                PinhuaController.UserController.ChangeTexture();
            }
        }
    }

    /// <summary>
    /// 产品搜索
    /// </summary>
    /// <param name="SelectText"></param>
    public void SelectProduct(InputField SelectText)
    {
        // An empty search box starts nothing and leaves the current list.
        if (SelectText.text != string.Empty)
        {
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }

    private IEnumerator GetSelectProduct(string SelectText)
    {
        ClearList(ProductList);
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        ProductList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        bool IsBreak = false;
        // The search starts from whatever menu is current; a menu change during the search ends
        // it.
        string parentid = this.XilieName;
        // The counter is raised before capture so that every earlier listing, search or not, stops
        // at its next check.
        int index = ++SelectIndex;
        foreach (string key in GlobeClass.Products.Keys)
        {
            // parentid and index are captured before the loop, so a menu change or a newer search
            // during a yield ends the search instead of mixing results.
            if (parentid == this.XilieName && index == SelectIndex)
            {
                ProductData data = GlobeClass.Products[key];
                // Matches the search text anywhere in the Title without regard to case, e.g. "ab"
                // matches "Slab" and "ABC". Products from every menu are searched, as long as they
                // have a PuTieImage and belong to the open scene.
                if (data.Title.ToUpper().Contains(SelectText.ToUpper()) && !string.IsNullOrEmpty(data.PuTieImage) && GlobeClass.ProductInMode[GlobeClass.OpenSceneName].ContainsKey(data.Id))
                {
                    string ImagePath = "file://" + GlobeClass.EscapeURL(data.MinImage);
                    GameObject ProductObject = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    //用户自定义产品删除功能
                    if (parentid == GlobeClass.UserProductPid && data.ParentId == parentid)
                    {
                        ProductObject.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                    }
                    ProductObject.name = data.Id;
                    ProductObject.GetComponent<RectTransform>().FindChild("MainPanel/ProductName").GetComponent<Text>().text = data.Title;
                    ProductObject.GetComponent<ImageItem>().ImagePath = ImagePath;
                    ProductObject.GetComponent<RectTransform>().SetParent(ProductList);
                    ProductObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    ProductObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    ProductObject.GetComponent<Toggle>().isOn = false;
                    ProductObject.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    ProductObject.GetComponent<ProductDrag>().ParentScrollRect = ProductList.transform.parent.parent.GetComponent<ScrollRect>();
                    ProductObject.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(Product_Click);
                    if (ProductList.childCount == 10)
                    {
                        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
                    }
                    // Yields only after a match; products that do not match are checked without
                    // waiting for the next frame.
                    yield return null;
                }
            }
            else
            {
                IsBreak = true;
                break;
            }
        }
        // Same end rule as GetProduct: a search that was not cut short and found fewer than 10
        // items turns the grid on here.
        if (!ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled && !IsBreak)
        {
            ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }

    /// <summary>
    /// 设置到第一场景时为不透光  2016/07/04
    /// </summary>
    /// <param name="TouGuang"></param>
    /// <param name="Interactable"></param>
    public void SetBJQModeUI(bool TouGuang, bool Interactable)
    {
        // Raised around the isOn change so that, if BJQMode's change event calls
        // BJQMode_ChangeValue, that call only updates visuals and does not reload scene textures.
        SetBJQDefault = true;
        BJQMode.interactable = Interactable;
        BJQMode.isOn = TouGuang;
        // Setting a Toggle's isOn to its current value fires no change event, so the visuals are
        // set here directly as well.
        if (TouGuang)
        {
            BJQMode.targetGraphic = BJQMode.transform.FindChild("Mark").GetComponent<Graphic>();
            BJQMode.transform.FindChild("BackGround").gameObject.SetActive(false);
            BJQMode.transform.FindChild("Mark").gameObject.SetActive(true);
        }
        else
        {
            BJQMode.targetGraphic = BJQMode.transform.FindChild("BackGround").GetComponent<Graphic>();
            BJQMode.transform.FindChild("BackGround").gameObject.SetActive(true);
            BJQMode.transform.FindChild("Mark").gameObject.SetActive(false);
        }
        SetBJQDefault = false;
    }

    /// <summary>
    /// 透光/不透光切换事件
    /// </summary>
    /// <param name="Tog"></param>
    public void BJQMode_ChangeValue(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The toggle's target graphic and visible child follow its state: Mark when on,
            // BackGround when off.
            Tog.targetGraphic = Tog.transform.FindChild("Mark").GetComponent<Graphic>();
            Tog.transform.FindChild("BackGround").gameObject.SetActive(false);
            Tog.transform.FindChild("Mark").gameObject.SetActive(true);
        }
        else
        {
            Tog.targetGraphic = Tog.transform.FindChild("BackGround").GetComponent<Graphic>();
            Tog.transform.FindChild("BackGround").gameObject.SetActive(true);
            Tog.transform.FindChild("Mark").gameObject.SetActive(false);
        }
        if (!SetBJQDefault)
        {
            // Only direct children of ModeParent are checked; nested objects are not.
            Transform ParentObject = ModeStaticClass.ModeClass.ModeParent;
            for (int i = 0; i < ParentObject.childCount; i++)
            {
                GameObject go = ParentObject.GetChild(i).gameObject;
                if (go.tag != string.Empty)
                {
                    // Only objects tagged bjqh or bjqv on the House layer have their textures
                    // swapped.
                    if (go.tag == "bjqh" || go.tag == "bjqv")
                    {
                        if (go.layer == LayerMask.NameToLayer("House") )
                        {
                            try
                            {
                                // Texture names must equal product titles for ILoadTGTexture to
                                // find them. An object without a MeshRenderer, material or main
                                // texture throws here and is skipped by the empty catch.
                                string ProductName = go.GetComponent<MeshRenderer>().material.mainTexture.name;
                                StartCoroutine(ILoadTGTexture(go, ProductName, Tog.isOn));
                            }
                            catch { }
                        }
                    }
                }
            }
        }
    }

    private IEnumerator ILoadTGTexture(GameObject go, string ProductName, bool IsTouGuang)
    {
        // Uses the first product whose Title equals the texture name; if none matches, the object
        // is left unchanged.
        foreach (string key in GlobeClass.Products.Keys)
        {
            ProductData data = GlobeClass.Products[key];
            if (data.Title == ProductName)
            {
                WWW LoadTexture = null;
                // On loads TouGuangImage, off loads PuTieImage.
                if (IsTouGuang)
                {
                    LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.TouGuangImage));
                }
                else
                {
                    LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.PuTieImage));
                }
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    Texture2D texture = GlobeClass.ApplyTextureOfMips(LoadTexture.texture);
                    // Renaming the new texture to the product title keeps it findable the next
                    // time the toggle changes.
                    texture.name = ProductName;
                    TextureController.UserTexture.SetBeijingqiang(go, texture);
                }
                else
                {
                    Debug.Log(LoadTexture.error);
                }
                break;
            }
        }
    }
}

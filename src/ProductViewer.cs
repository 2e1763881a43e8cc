/*
 * Opens a product picker window from the "ProductViewerCanvas" prefab, fills it with entries from
 * GlobeClass.Products and hands the ids the user ticked to a callback. Show instantiates the
 * window, sets either an exclusion table or a selection cap on the page list, stores the callback
 * and initializes the menu. MenuStart and MenuClick list the products under the menu's first or
 * currently selected id, and SelectProduct lists the products whose titles match the typed text.
 * AddProduct passes the keys of PList.SelectProduts to the callback, and CloseWindows unticks
 * every item, clears the selection and menu, and destroys the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ProductViewer : MonoBehaviour
{

    /// <summary>
    /// 选择的产品列表
    /// </summary>
    public SelectProductPage PList;
    /// <summary>
    /// 单列模式
    /// </summary>
    public static ProductViewer Init;
    /// <summary>
    /// 产品菜单
    /// </summary>
    public NavigationMenu  Menu;
    /// <summary>
    /// 回调函数
    /// </summary>
    UnityAction<ArrayList> CallBack;
    /// <summary>
    /// 排除的产品表
    /// </summary>
    Hashtable ToruleoutProductList = new Hashtable();
    void Awake()
    {
        // Only the first instance that wakes is stored; later windows leave Init unchanged.
        if (Init == null)
        {
            Init = this;
        }
    }
    //显示窗口
    public static void Show(Hashtable ToruleoutProduct,UnityAction<ArrayList> callback)
    {
        GameObject Window = Instantiate(Resources.Load("ProductViewerCanvas")) as GameObject;
        // The caller's Hashtable itself is kept, not a copy, and any product whose Id is a key in
        // it is skipped by both the menu listing and the search.
        Window.GetComponent<ProductViewer>().ToruleoutProductList = ToruleoutProduct;
        Window.GetComponent<ProductViewer>().CallBack = callback;
        // Both overloads initialize the menu last, after the list settings and callback are in
        // place.
        Window.GetComponent<ProductViewer>().Menu.Initialize(GlobeClass.ProductMenuNodes,"6");
    }
    public static void Show( int SelectCount, UnityAction<ArrayList> callback)
    {
        GameObject Window = Instantiate(Resources.Load("ProductViewerCanvas")) as GameObject;
        // This overload leaves the exclusion table empty, while the first overload leaves the
        // page's own SelectCount as it is.
        Window.GetComponent<ProductViewer>().PList.SelectCount = SelectCount;
        Window.GetComponent<ProductViewer>().CallBack = callback;
        Window.GetComponent<ProductViewer>().Menu.Initialize(GlobeClass.ProductMenuNodes, "6");
    }

    public void MenuStart(NavigationMenu navigation)
    {
        StartCoroutine(GetProduct(navigation.FristSelectMenuId));
    }
    public void MenuClick(NavigationMenu navigation)
    {
        StartCoroutine(GetProduct(navigation.SelectMenuId));
    }
    //获取产品数据
    IEnumerator GetProduct(string parentid)
    {
        ArrayList products = new ArrayList();
        foreach (string key in GlobeClass.Products.Keys)
        {
            ProductData data = GlobeClass.Products[key];

            // A product is listed when its ParentId equals the menu id and it is not excluded; its
            // thumbnail is given as a file URL built from the escaped MinImage path.
            if (data.ParentId == parentid&&!ToruleoutProductList.Contains(data.Id))
            {
                products.Add(new ProductInformation(data.Id, data.Title, "file://" + GlobeClass.EscapeURL(data.MinImage)));
            }
        }


        // Unlike the search, the list is handed to PList even when it is empty, and the notice
        // appears one frame later.
        PList.SetItems(products);
        yield return null;
        if (products.Count == 0)
        {
            UguiMessageBox.Show("提示", "该系列暂无产品", UguiMessageButtonStyle.Ok);
        }
        
    }
    //选择产品
    public void SelectProduct(InputField SelectText)
    {
        // Empty text starts no search; any other text, including spaces, is searched as it stands.
        if (SelectText.text!=string.Empty)
        {
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }
    IEnumerator GetSelectProduct(string SelectText)
    {
        yield return null;
        ArrayList products = new ArrayList();
        foreach (string key in GlobeClass.Products.Keys)
        {
            ProductData data = GlobeClass.Products[key];
            // Both sides are upper-cased, so the match ignores case: "ab" matches a title "XAB1".
            if (data.Title.ToUpper().Contains(SelectText.ToUpper())&&!ToruleoutProductList.Contains(data.Id))
            {
                products.Add(new ProductInformation(data.Id, data.Title, "file://" + GlobeClass.EscapeURL(data.MinImage)));
            }
        }
        // When nothing matches, the current list stays as it was and only a notice is shown.
        if (products.Count==0)
        {
            UguiMessageBox.Show("提示", "没有搜索到符合条件的产品！", UguiMessageButtonStyle.Ok);
        }
        else
        {
            PList.SetItems(products);
        }
        Resources.UnloadUnusedAssets();
    }
    //选择产品按钮
    public void AddProduct()
    {
        if (PList.SelectProduts.Count > 0)
        {
            ArrayList values = new ArrayList();

            foreach (DictionaryEntry entry in  PList.SelectProduts)
            {
                // Only the keys, which are product ids, are passed on.
                values.Add(entry.Key);
            }
            // The callback runs before the window closes; with nothing selected the window stays
            // open and the user is prompted instead.
            if(CallBack!=null)
            CallBack(values);
            CloseWindows();
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择要添加的产品");
        }
    }
    //关闭窗口
    public void CloseWindows()
    {
        for (int i = 0; i < PList.GameObjectItems.Length; i++)
        {
            PList.GameObjectItems[i].GetComponent<Toggle>().isOn = false;
        }
        PList.SelectProduts.Clear();
        Menu.ClearMenu();
        Destroy(gameObject);
    }
}

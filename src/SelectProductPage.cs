/*
 * A paged list of product items with toggles that records the ticked product ids in SelectProduts,
 * with an optional cap. SetPageOrItems starts SetProduct, which downloads each product's image in
 * turn and fills the next pooled item with its sprite, name and id only when the download
 * succeeds. Each filled toggle is restored from SelectProduts, so earlier choices survive paging
 * and searching, and while loading runs IsLoadPage makes Select_Click ignore toggle changes so
 * that restoring them leaves the selection alone. Select_Click adds or removes ids and refreshes
 * the count text, and AllSelect and AllCancel set the toggles of the active items.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class SelectProductPage : PageListBase
{
    /// <summary>
    /// 已选数量
    /// </summary>
    public Text SelectCountText;
    /// <summary>
    /// 是否加载完毕
    /// </summary>
    bool IsLoadPage;
    /// <summary>
    /// -1 means no cap; any other value is the largest number of products that can be ticked.
    /// </summary>
    public int SelectCount = -1;

    /// <summary>
    /// Keys are product ids taken from item names; values are always null.
    /// </summary>
    public Hashtable SelectProduts = new Hashtable();
    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "ProductBase";
        Item.transform.FindChild("ProductImage").GetComponent<Image>().sprite = null;
        Item.transform.FindChild("ProductName").GetComponent<Text>().text = string.Empty;
        Item.GetComponent<Toggle>().isOn = false;
    }
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 800 units left, or right for the previous page, over AnimSpeed, then
        // calls Complete.
        List.GetComponent<RectTransform>().DOLocalMoveX(-800, UIController.UIObject.AnimSpeed).OnComplete(() => { Complete(); });
    }
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(800, UIController.UIObject.AnimSpeed).OnComplete(() => { Complete(); });
    }
    public override void SetPageOrItems(ArrayList Items)
    {
        StartCoroutine(SetProduct(Items));
    }
    IEnumerator SetProduct(ArrayList products)
    {
        IsLoadPage = true;
        yield return null;
        WWW LoadTexture = null;
        // pindex moves only when an image loads, so failed products leave no gap: with five
        // products and the second failing, items 0 to 3 are filled.
        int pindex = 0;
        for (int i = 0; i < products.Count; i++)
        {

            ProductInformation product = (ProductInformation)products[i];
            LoadTexture = new WWW(product.Product_Path);
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                if(SelectProduts.Contains(product.Product_ID))
                {
                    GameObjectItems[pindex].transform.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    GameObjectItems[pindex].transform.GetComponent<Toggle>().isOn = false;
                }
                // Each thumbnail is made into a 168x168 sprite.
                GameObjectItems[pindex].transform.FindChild("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 168, 168);

                // The item is named after the product id, which Select_Click uses as the selection
                // key.
                GameObjectItems[pindex].name = product.Product_ID;
                GameObjectItems[pindex].transform.FindChild("ProductName").GetComponent<Text>().text = "编号：" + product.Product_Name;
                GameObjectItems[pindex].SetActive(true);
                pindex++;
            }
            LoadTexture.Dispose();
        }
        LoadTexture = null;
        // The collider object is hidden only after every image has been tried.
        ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
        IsLoadPage = false;
    }

    //显示已选数量
    public void Select_Click(Toggle Tog)
    {
        // Toggle changes made while the page loads are ignored, so restoring toggles does not add
        // or remove ids.
        if (IsLoadPage)
        {
            return;
        }
        if (Tog.isOn)
        {
            if (!SelectProduts.Contains(Tog.name))
            {
                if (SelectCount == -1)
                {
                    SelectProduts.Add(Tog.name, null);
                }
                else
                {
                    // With SelectCount 3 and three ids held, a fourth tick is turned back off and
                    // a notice is shown.
                    if (SelectProduts.Count < SelectCount)
                    {
                        SelectProduts.Add(Tog.name, null);
                    }
                    else
                    {
                        Tog.isOn = false;
                        UguiNoticeBox.Show("最多可选择" + SelectCount + "款产品");
                    }
                }
            }
        }
        else
        {
            if (SelectProduts.Contains(Tog.name))
            {
                SelectProduts.Remove(Tog.name);
            }
        }
        // The count text is refreshed on every call that is not ignored, including refused ticks.
        SelectCountText.text = "已选" + SelectProduts.Count + "款产品";
    }
    public void AllSelect()
    {
        for (int i = 0; i < List.childCount; i++)
        {
            // With the default SelectCount of -1 the count never equals it, so every active item
            // is ticked; with a cap, ticking stops once the cap is reached.
            if (SelectProduts.Count == SelectCount)
            {
                break;
            }
            if (List.GetChild(i).gameObject.activeSelf)
            {
                if (!List.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    List.GetChild(i).GetComponent<Toggle>().isOn = true;
                }

            }
        }
    }
    /// <summary>
    /// Cancelling has no cap to check and unticks every active item.
    /// </summary>
    public void AllCancel()
    {
        for (int i = 0; i < List.childCount; i++)
        {
            if (List.GetChild(i).gameObject.activeSelf)
            {
                if (List.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    List.GetChild(i).GetComponent<Toggle>().isOn = false;
                }

            }
        }
    }
}

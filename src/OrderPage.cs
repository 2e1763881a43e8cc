/*
 * Shows a page of order rows on top of PageListBase. AdaptiveScreen sets pageItems from the
 * available height. SetPageOrItems fills the pooled GameObjectItems in order, loading each order's
 * small image before filling its ManageOrderBase. DeleteOrder asks for confirmation, then posts
 * "orderdel" with the row's name as the id and calls DeleteItem on success. DeleteFirstItem resets
 * a single row, and DeleteUpdateItems refills rows from a given index. MessageText and
 * ColliderGamgObject stay visible while rows load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OrderPage : PageListBase
{
    public GameObject MessageText;
    /// <summary>
    /// 自适应屏幕设置
    /// </summary>
    public override void AdaptiveScreen()
    {
        // Example: scaled height 1080 with offsets 100 and 60 gives (1080 - 100 - 60 - 120) / 100
        // = 8 rows, rounded down.
        pageItems = Mathf.FloorToInt((UICanvesScaler.GetScaleHeight() - Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - 120) / 100);
    }

    public override void ClearItem(GameObject Item)
    {
        // Clears, hides and renames the row to "OrderBase" so the pooled object can be filled
        // again.
        Item.GetComponent<ManageOrderBase>().Clear();
        Item.SetActive(false);
        Item.name = "OrderBase";
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Both page animations slide List 900 units along local x over 0.3 seconds, negative here
        // and positive for the previous page, and call Complete when the tween ends.
        List.GetComponent<RectTransform>().DOLocalMoveX(-900, 0.3f).OnComplete(() => { Complete(); });//下方父级面板位置右滑动
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(900, 0.3f).OnComplete(() => { Complete(); }); //下方父级面板位置左滑动
    }

    public override void SetPageOrItems(ArrayList Items)
    {

        StartCoroutine(CreatItems(Items));
    }

    private IEnumerator CreatItems(ArrayList Items)
    {
        // MessageText is shown, and one frame passes so it can render before the first download
        // starts.
        MessageText.SetActive(true);
        yield return null;
        WWW LoadTexture = null;
        // Row i takes item i, so Items.Count must not exceed the number of GameObjectItems.
        for (int i = 0; i < Items.Count; i++)//Items订单信息数据，遍历
        {
            OrderData OD = (OrderData)Items[i];//强制转换类型
            // The row name becomes the order id that DeleteNetOrder later sends as "id".
            GameObjectItems[i].name = OD.OrderId;//修改组件名
            LoadTexture = new WWW(OD.OrderMinImage);//创建WWW类，加载方案的渲染图
            yield return LoadTexture;
            var Size = string.Empty;
            // Size is set only when both width and height are non-empty and non-zero; 600 and 300
            // give "600X300mm", and any other case leaves it empty.
            if (OD.JSWidth != string.Empty && OD.JSWidth != "0" && OD.JSHeight != string.Empty && OD.JSHeight != "0")
            {
                Size = OD.JSWidth + "X" + OD.JSHeight + "mm";
            }
           
            if (string.IsNullOrEmpty(LoadTexture.error))//判断是否加载成功
            {
                Sprite ImageSprite = GlobeClass.CreatSprite(LoadTexture.texture, 200, 200);//创建Sprite对象
                GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, ImageSprite, OD.OrderBigImage,Size,OD.JSTotal);//添加组件信息
                
            }
            else
            {
                // A failed image load still fills the row, with a null sprite.
                GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, null, OD.OrderBigImage, Size, OD.JSTotal);//添加组件信息
                
            }
            LoadTexture.Dispose();
            GameObjectItems[i].SetActive(true);//显示组件
        }
        MessageText.SetActive(false);
        ColliderGamgObject.SetActive(false);//关闭启用刷新时禁止鼠标三点的物体
        Resources.UnloadUnusedAssets();//卸载未使用的加载资源
    }

    public void DeleteOrder(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要删除该订单吗？", UguiMessageButtonStyle.OkAndCanel, (Ubtn) =>
        {
            // Only Ok starts the deletion; any other button does nothing.
            if (Ubtn == UguiMessageButton.Ok) StartCoroutine(DeleteNetOrder(Item));
        });

    }

    private IEnumerator DeleteNetOrder(GameObject Item)
    {
        UguiWaitingBox.Show("订单删除中...");
        yield return null;
        WWWForm message = new WWWForm();
        message.AddField("a", "orderdel");
        message.AddField("id", Item.name);
        message.AddField("username", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            // Reply "1" removes the row through DeleteItem, "-1" shows field 1, and any other code
            // does nothing.
            var Relust = NetworkObject.text.Split('*');
            switch (Relust[0])
            {
                case "1":
                    UguiMessageBox.Show("提示", "删除成功");
                    DeleteItem(Item);
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", Relust[1]);
                    break;

            }
        }
        else
        {
            UguiMessageBox.Show("提示", "网络连接错误");
        }
    }


    public override void DeleteFirstItem(GameObject Item)
    {
        // Only resets the given row; no reload happens.
        ClearItem(Item);
    }

    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        StartCoroutine(LoadItems(index, ItemsIndex));
    }

    private IEnumerator LoadItems(int index, int ItemsIndex)
    {
        ColliderGamgObject.SetActive(true);
        MessageText.SetActive(true);
        yield return null;
        WWW LoadTexture = null;
        // Refills rows from index up to pageItems - 1 with Items starting at ItemsIndex; once
        // Items runs out, the remaining rows are cleared. Example: index 2, ItemsIndex 12,
        // pageItems 5 and 13 items gives row 2 item 12, and rows 3 and 4 are cleared.
        for (int i = index; i < pageItems; i++)
        {
            if (ItemsIndex < Items.Count)
            {
                OrderData OD = (OrderData)Items[ItemsIndex];//强制转换类型
                GameObjectItems[i].name = OD.OrderId;//修改组件名
                LoadTexture = new WWW(OD.OrderMinImage);//创建WWW类，加载方案的渲染图
                yield return LoadTexture;
                var Size = string.Empty;
                if (OD.JSWidth != string.Empty && OD.JSWidth != "0" && OD.JSHeight != string.Empty && OD.JSHeight != "0")
                {
                    Size = OD.JSWidth + "X" + OD.JSHeight + "mm";
                }
                if (string.IsNullOrEmpty(LoadTexture.error))//判断是否加载成功
                {
                    Sprite ImageSprite = GlobeClass.CreatSprite(LoadTexture.texture, 200, 200);//创建Sprite对象
                    GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, ImageSprite, OD.OrderBigImage, Size, OD.JSTotal);//添加组件信息
                    
                }
                else
                {
                    GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, null, OD.OrderBigImage, Size, OD.JSTotal);//添加组件信息
                    
                }
                LoadTexture.Dispose();
                GameObjectItems[i].SetActive(true);//显示组件
                ItemsIndex++;
            }
            else
            {
                ClearItem(List.GetChild(i).gameObject);
            }
            // Waits one frame per row, so rows update one after another.
            yield return null;
        }
        MessageText.SetActive(false);
        ColliderGamgObject.SetActive(false);//关闭启用刷新时禁止鼠标三点的物体
        Resources.UnloadUnusedAssets();//卸载未使用的加载资源
    }
}

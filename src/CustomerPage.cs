/*
 * Fills a paged customer list in which each cell is a Toggle, and keeps the chosen customer's id,
 * name, phone and address in public fields. PageListBase calls ClearItem and SetItem as pages
 * change. Toggle events run Select_Click, which is muted by IsFilling while those methods set isOn
 * themselves, so redrawing a page does not change the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 客户列表（CustomerViewer.CPage）。每个格子是一个 Toggle，子物体 CustomerName、CustomerPhone、
/// CustomerAddress（Text）；选中的客户保存在 CustomerID 等字段中。
/// </summary>
public class CustomerPage : PageListBase
{
    /// <summary>
    /// 选中客户的 id，未选中时为 string.Empty
    /// </summary>
    public string CustomerID = string.Empty;
    public string CustomerName = string.Empty;
    public string CustomerPhone = string.Empty;
    public string CustomerAddress = string.Empty;

    //填充格子时不改变选择
    private bool IsFilling;

    void Awake()
    {
        for (int i = 0; i < GameObjectItems.Length; i++)
        {
            Toggle tog = GameObjectItems[i].GetComponent<Toggle>();
            // The lambda captures tog, which is declared inside the loop, so each listener refers
            // to its own cell.
            tog.onValueChanged.AddListener((bool isOn) => { Select_Click(tog); });
        }
    }

    public override void ClearItem(GameObject Item)
    {
        IsFilling = true;
        Item.GetComponent<Toggle>().isOn = false;
        IsFilling = false;
        Item.name = "CustomerBase";
        SetText(Item, "CustomerName", string.Empty);
        SetText(Item, "CustomerPhone", string.Empty);
        SetText(Item, "CustomerAddress", string.Empty);
        Item.SetActive(false);
    }

    public override void SetItem(GameObject Item, object Data)
    {
        CustomerData customer = (CustomerData)Data;
        Item.name = customer.Id;
        SetText(Item, "CustomerName", customer.CustomerName);
        SetText(Item, "CustomerPhone", customer.CustomerPhone);
        SetText(Item, "CustomerAddress", customer.CustomerAddress);
        Item.SetActive(true);
        // 翻页回来时已选的客户仍显示为选中
        IsFilling = true;
        Item.GetComponent<Toggle>().isOn = customer.Id == CustomerID;
        IsFilling = false;
    }

    //选择客户
    private void Select_Click(Toggle Tog)
    {
        if (IsFilling)
        {
            return;
        }
        // Uses the cell's index in the page to find the CustomerData behind it.
        CustomerData customer = (CustomerData)Items[GetIndexInItems(Tog.gameObject)];
        if (Tog.isOn)
        {
            CustomerID = customer.Id;
            CustomerName = customer.CustomerName;
            CustomerPhone = customer.CustomerPhone;
            CustomerAddress = customer.CustomerAddress;
        }
        else if (CustomerID == customer.Id)
        {
            CustomerID = string.Empty;
            CustomerName = string.Empty;
            CustomerPhone = string.Empty;
            CustomerAddress = string.Empty;
        }
    }
}

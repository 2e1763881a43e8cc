/*
 * Builds a flat list of toggles from menu XML in depth-first order, indenting labels by depth.
 * Initialize clears the old items, recurses from the root id and selects the first leaf. It then
 * subscribes the toggles and notifies ProductViewer once through MenuStart. Later selections reach
 * ProductViewer through Menu_Click. The selected toggle is made non-interactable, so clicking it
 * again can't deselect it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

/// <summary>
/// 产品选择窗口里的产品菜单（ProductViewer.Menu）。按 tid/parentid 建立菜单树，每个菜单项是
/// Prefabs/DIYProductXiLieBase 的一个 Toggle（子级按层次缩进），放在本物体（带 ToggleGroup）下。
/// 建好后调用父物体上 ProductViewer 的 MenuStart，之后每次选择调用 MenuClick。
/// </summary>
public class NavigationMenu : MonoBehaviour
{
    /// <summary>
    /// 首先选中的菜单（第一个没有子菜单的菜单）
    /// </summary>
    public string FristSelectMenuId = string.Empty;
    /// <summary>
    /// 用户选择的菜单
    /// </summary>
    public string SelectMenuId = string.Empty;

    private XmlNodeList MenuNodes;
    private ToggleGroup Group;
    private Toggle FirstToggle;

    /// <summary>
    /// 建立菜单
    /// </summary>
    /// <param name="nodes">菜单节点（tid、parentid、title）</param>
    /// <param name="rootId">根菜单 id</param>
    public void Initialize(XmlNodeList nodes, string rootId)
    {
        ClearMenu();
        MenuNodes = nodes;
        Group = GetComponent<ToggleGroup>();
        AddMenu(rootId, 0);
        if (FirstToggle != null)
        {
            FirstToggle.isOn = true;
            FirstToggle.interactable = false;
            SelectMenuId = FristSelectMenuId;
        }
        // 订阅在选中第一项之后，第一次加载由 MenuStart 完成
        for (int i = 0; i < transform.childCount; i++)
        {
            // Every child must have a ToggleValueChange component; Menu_Click receives the toggle
            // whose value changed.
            transform.GetChild(i).GetComponent<ToggleValueChange>().ValueChange += Menu_Click;
        }
        if (FristSelectMenuId != string.Empty)
        {
            // MenuStart runs only when a leaf was found; with no visible menu items nothing is
            // loaded.
            transform.parent.GetComponent<ProductViewer>().MenuStart(this);
        }
    }

    //按层次添加 parentId 下的菜单
    private void AddMenu(string parentId, int depth)
    {
        // Each call scans the whole node list for children of parentId. A node skipped by the
        // prodiy filter is never recursed into, so its whole subtree is hidden.
        foreach (XmlNode node in MenuNodes)
        {
            // prodiy 为 "0" 的菜单才显示
            if (node.Attributes["parentid"].Value != parentId || (node.Attributes["prodiy"] != null && node.Attributes["prodiy"].Value != "0"))
            {
                continue;
            }
            string tid = node.Attributes["tid"].Value;
            GameObject go = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
            go.name = tid;
            // Two spaces per level: an item at depth 2 gets four leading spaces.
            go.transform.FindChild("Label").GetComponent<Text>().text = new string(' ', depth * 2) + node.Attributes["title"].Value;
            go.GetComponent<Toggle>().isOn = false;
            go.GetComponent<Toggle>().group = Group;
            go.transform.SetParent(transform, false);
            // The child count is taken before recursing. If it is unchanged afterwards, the item
            // got no visible children and counts as a leaf. Because the walk is depth-first, the
            // first leaf found is also the first one in display order.
            int count = transform.childCount;
            AddMenu(tid, depth + 1);
            if (count == transform.childCount && FirstToggle == null)
            {
                FirstToggle = go.GetComponent<Toggle>();
                FristSelectMenuId = tid;
            }
        }
    }

    private void Menu_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Locking the selected toggle keeps the group from ending up with nothing selected; it
            // is unlocked when another toggle turns it off.
            Tog.interactable = false;
            SelectMenuId = Tog.name;
            transform.parent.GetComponent<ProductViewer>().MenuClick(this);
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// 清空菜单
    /// </summary>
    public void ClearMenu()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        // Destroy is deferred to the end of the frame, so DetachChildren removes the old items at
        // once. Otherwise the childCount checks in AddMenu and the subscription loop would still
        // count them.
        transform.DetachChildren();
        FirstToggle = null;
        FristSelectMenuId = string.Empty;
        SelectMenuId = string.Empty;
    }
}

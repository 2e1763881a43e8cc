/*
 * Pages a data list through a fixed pool of slot objects. SetItems copies the data and shows page
 * 0. NextPage and ProPage play an overridable animation and switch the page in its completion
 * callback. ShowPage hands the page's slice to SetPageOrItems, then hides unused slots. The
 * blocker object is shown whenever a page fills and is hidden by the default SetPageOrItems, so an
 * override must hide it itself. While IsTurning is set, page requests are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 翻页动画结束时的回调
/// </summary>
public delegate void ChangePageAmimationOnCompleteEvent();

/// <summary>
/// 分页列表基类：List 下有固定数量的格子（GameObjectItems），每页显示 pageItems 条数据。
/// Items 保存全部数据，翻页时先播放动画，动画结束后（Complete）再填充新的一页。
/// </summary>
public class PageListBase : MonoBehaviour
{
    /// <summary>
    /// 格子的父级
    /// </summary>
    public RectTransform List;
    /// <summary>
    /// 翻页动画时间
    /// </summary>
    public float AnimSpeed = 0.3f;
    /// <summary>
    /// 格子（对象池）
    /// </summary>
    public GameObject[] GameObjectItems;
    /// <summary>
    /// 加载时禁止点击的遮挡物体
    /// </summary>
    public GameObject ColliderGamgObject;
    /// <summary>
    /// 每页的条数
    /// </summary>
    public int pageItems;
    /// <summary>
    /// 全部数据
    /// </summary>
    public ArrayList Items = new ArrayList();

    //当前页（从0开始）
    private int PageIndex;
    //正在翻页
    private bool IsTurning;

    /// <summary>
    /// 设置全部数据并显示第一页
    /// </summary>
    public void SetItems(ArrayList items)
    {
        // Copying the list means later changes to the caller's list don't affect paging.
        Items = new ArrayList(items);
        PageIndex = 0;
        // AdaptiveScreen runs before the clamping, so whatever an override sets is limited below
        // to between 1 and the slot count.
        AdaptiveScreen();
        // 每页条数不能超过格子数
        if (pageItems > GameObjectItems.Length)
        {
            pageItems = GameObjectItems.Length;
        }
        if (pageItems < 1)
        {
            pageItems = 1;
        }
        ShowPage();
    }

    /// <summary>
    /// 下一页（翻页按钮调用）
    /// </summary>
    public void NextPage()
    {
        // Example: with 25 items and 10 per page, on page 2 (items 20–24) (2+1)*10 = 30 >= 25, so
        // there is no next page.
        if (IsTurning || (PageIndex + 1) * pageItems >= Items.Count)
        {
            return;
        }
        TurnPage(1);
    }

    /// <summary>
    /// 上一页（翻页按钮调用）
    /// </summary>
    public void ProPage()
    {
        if (IsTurning || PageIndex == 0)
        {
            return;
        }
        TurnPage(-1);
    }

    private void TurnPage(int step)
    {
        IsTurning = true;
        SetCollider(true);
        // The start x is captured because the animation may move List; completion puts it back.
        float x = List.localPosition.x;
        ChangePageAmimationOnCompleteEvent complete = () =>
        {
            // 动画结束：列表回到原位，显示新的一页
            Vector3 p = List.localPosition;
            p.x = x;
            List.localPosition = p;
            // PageIndex changes only on completion, so during the animation GetIndexInItems still
            // maps slots to the old page.
            PageIndex += step;
            IsTurning = false;
            ShowPage();
        };
        if (step > 0)
        {
            NextPageAnimation(List, complete);
        }
        else
        {
            ProPageAnimation(List, complete);
        }
    }

    //填充当前页，清空未用的格子
    private void ShowPage()
    {
        SetCollider(true);
        int start = PageIndex * pageItems;
        ArrayList page = new ArrayList();
        for (int i = start; i < Items.Count && i < start + pageItems; i++)
        {
            page.Add(Items[i]);
        }
        // 先交给子类填充（子类的协程在第一次yield前会设置自己的加载标志），再清空其余格子
        SetPageOrItems(page);
        // This starts after the page's last item, so on a short last page, or when pageItems is
        // below the slot count, the remaining slots are cleared.
        for (int i = page.Count; i < GameObjectItems.Length; i++)
        {
            ClearItem(GameObjectItems[i]);
        }
    }

    private void SetCollider(bool active)
    {
        ColliderGamgObject.SetActive(active);
    }

    /// <summary>
    /// 删除格子对应的数据并刷新当前页
    /// </summary>
    public void DeleteItem(GameObject item)
    {
        int slot = System.Array.IndexOf(GameObjectItems, item);
        int index = GetIndexInItems(item);
        if (slot < 0 || index < 0 || index >= Items.Count)
        {
            return;
        }
        Items.RemoveAt(index);
        // After the removal, index >= Items.Count means the deleted item was the last one.
        if (index >= Items.Count)
        {
            // 删除的是最后一条数据，后面没有要前移的数据
            DeleteFirstItem(item);
            // 当前页已空则回到上一页
            if (slot == 0 && PageIndex > 0)
            {
                // A refresh is needed only in this case; otherwise clearing the one slot is
                // enough, because the other slots still show the right data.
                PageIndex--;
                ShowPage();
            }
        }
        else
        {
            // The base implementation does nothing, so without an override the remaining slots
            // keep showing their old data.
            DeleteUpdateItems(slot, index);
        }
    }

    /// <summary>
    /// 格子显示的数据在 Items 中的序号
    /// </summary>
    public int GetIndexInItems(GameObject item)
    {
        int slot = System.Array.IndexOf(GameObjectItems, item);
        if (slot < 0)
        {
            return -1;
        }
        // Page offset plus slot position: slot 3 on page 1 with 10 per page maps to item 13. The
        // item may not exist, which DeleteItem checks against Items.Count.
        return PageIndex * pageItems + slot;
    }

    /// <summary>
    /// 计算每页条数，默认每个格子一条
    /// </summary>
    public virtual void AdaptiveScreen()
    {
        pageItems = GameObjectItems.Length;
    }

    /// <summary>
    /// 清空格子
    /// </summary>
    public virtual void ClearItem(GameObject item)
    {
        item.SetActive(false);
    }

    /// <summary>
    /// The default animations call Complete at once, so a page turn finishes inside the NextPage or
    /// ProPage call.
    /// </summary>
    public virtual void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        Complete();
    }

    public virtual void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        Complete();
    }

    /// <summary>
    /// 填充一页数据，默认逐个格子调用 SetItem
    /// </summary>
    public virtual void SetPageOrItems(ArrayList pageData)
    {
        for (int i = 0; i < pageData.Count; i++)
        {
            SetItem(GameObjectItems[i], pageData[i]);
        }
        // This hides the blocker that ShowPage showed; without this step clicks stay blocked.
        SetCollider(false);
    }

    public virtual void SetItem(GameObject item, object data)
    {
    }

    /// <summary>
    /// 设置格子中子物体 child 的文字
    /// </summary>
    protected void SetText(GameObject item, string child, string text)
    {
        item.transform.Find(child).GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Called only when the last item was deleted; by default the slot is just cleared.
    /// </summary>
    public virtual void DeleteFirstItem(GameObject item)
    {
        ClearItem(item);
    }

    public virtual void DeleteUpdateItems(int index, int ItemsIndex)
    {
    }
}

/*
 * Decides at the start of a drag whether it scrolls the list or carries a product, and keeps that
 * choice for the whole gesture. Scroll drags are forwarded to the parent ScrollRect. Product drags
 * set the shared IsDrag flag and end with TextureController.EndProductDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 产品列表项：把产品从列表拖到三维墙地面上。
/// 沿列表滚动方向的拖动交给所在列表滚动，其他方向的拖动开始拖产品，松开时铺到高亮的墙地面上。
/// </summary>
public class ProductDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// 是否正在拖动产品
    /// </summary>
    public static bool IsDrag;
    /// <summary>
    /// 所在列表的 ScrollRect
    /// </summary>
    public ScrollRect ParentScrollRect;

    private bool ScrollList;//本次拖动交给列表

    public void OnBeginDrag(PointerEventData eventData)
    {
        float x = Mathf.Abs(eventData.delta.x), y = Mathf.Abs(eventData.delta.y);
        // Only the first movement decides. On a vertical list a delta of (3, 8) scrolls and (8, 3)
        // drags the product. Equal components, or no ScrollRect, also drag the product.
        ScrollList = ParentScrollRect != null && ((ParentScrollRect.vertical && y > x) || (ParentScrollRect.horizontal && x > y));
        if (ScrollList)
        {
            ParentScrollRect.OnBeginDrag(eventData);
        }
        else
        {
            IsDrag = true;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (ScrollList)
        {
            ParentScrollRect.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (ScrollList)
        {
            ParentScrollRect.OnEndDrag(eventData);
            return;
        }
        IsDrag = false;
        TextureController.UserTexture.EndProductDrag();
    }
}

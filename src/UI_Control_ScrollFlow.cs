using UnityEngine;

/// <summary>
/// 滚动流（卡片轮播）的父级：子物体为 UI_Control_ScrollFlow_Item。
/// v 为卡片相对中间位置的偏移（以卡片为单位，0 为中间），由它算出位置、透明度和缩放。
/// </summary>
public class UI_Control_ScrollFlow : MonoBehaviour
{
    /// <summary>
    /// 相邻卡片的间距
    /// </summary>
    public float Width = 200;

    void Start()
    {
        // 卡片依次排开，中间的一张在 0 处
        int count = transform.childCount;
        for (int i = 0; i < count; i++)
        {
            UI_Control_ScrollFlow_Item item = transform.GetChild(i).GetComponent<UI_Control_ScrollFlow_Item>();
            if (item != null)
            {
                item.Init(this);
                item.Drag(i - (count - 1) / 2f);
            }
        }
    }

    /// <summary>
    /// 卡片的 x 位置
    /// </summary>
    public float GetPosition(float v)
    {
        return v * Width;
    }

    /// <summary>
    /// 卡片的透明度：中间不透明，每偏移一张减少 0.5
    /// </summary>
    public float GetApa(float v)
    {
        return Mathf.Clamp(1 - Mathf.Abs(v) * 0.5f, 0, 1);
    }

    /// <summary>
    /// 卡片的缩放：中间为 1，每偏移一张减少 0.2，最小 0.5
    /// </summary>
    public float GetScale(float v)
    {
        return Mathf.Clamp(1 - Mathf.Abs(v) * 0.2f, 0.5f, 1);
    }
}

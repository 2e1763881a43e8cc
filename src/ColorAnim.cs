using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggle 的颜色效果：设置 NormalColor 时把子物体 Label 改成该颜色
/// </summary>
public class ColorAnim : MonoBehaviour
{
    private Color normalColor = Color.black;

    /// <summary>
    /// 当前颜色（开时白色，关时黑色）
    /// </summary>
    public Color NormalColor
    {
        get { return normalColor; }
        set
        {
            normalColor = value;
            transform.Find("Label").GetComponent<Graphic>().color = value;
        }
    }
}

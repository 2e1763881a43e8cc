using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggle 的颜色效果：设置 NormalColor 时把目标图形（默认为子物体 Label）改成该颜色
/// </summary>
public class ColorAnim : MonoBehaviour
{
    /// <summary>
    /// 变色的图形，未设置时取子物体 Label
    /// </summary>
    public Graphic Target;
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
            if (Target == null && transform.Find("Label") != null)
            {
                Target = transform.Find("Label").GetComponent<Graphic>();
            }
            if (Target != null)
            {
                Target.color = value;
            }
        }
    }
}

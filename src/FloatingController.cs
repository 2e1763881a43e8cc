/*
 * Keeps a single floating service button in a static field. CreatFloatingBall creates it on first
 * use and wires its Service button to CustomerServiceController.Show. Hide and Show only toggle it
 * and do nothing before it has been created.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 悬浮球：浮在菜单界面上的客服按钮，点击打开客服联系方式（CustomerServiceController.Show）。
/// 界面是 Resources/UI/FloatingController.xml，属于当前场景，场景卸载时随之消失。
/// </summary>
public static class FloatingController
{
    private static GameObject FloatingBall;

    /// <summary>
    /// 创建悬浮球（已存在时不再创建）并显示
    /// </summary>
    public static void CreatFloatingBall()
    {
        // After the scene holding the ball unloads, Unity's == reports the destroyed object as
        // null, so the next call creates a new one.
        if (FloatingBall == null)
        {
            FloatingBall = Object.Instantiate(Resources.Load("UI/FloatingController")) as GameObject;
            FloatingBall.name = "FloatingController";
            FloatingBall.transform.Find("Service").GetComponent<Button>().onClick.AddListener(CustomerServiceController.Show);
        }
        FloatingBall.SetActive(true);
    }

    /// <summary>
    /// 隐藏悬浮球
    /// </summary>
    public static void Hide()
    {
        if (FloatingBall != null)
        {
            FloatingBall.SetActive(false);
        }
    }

    /// <summary>
    /// 重新显示悬浮球
    /// </summary>
    public static void Show()
    {
        if (FloatingBall != null)
        {
            FloatingBall.SetActive(true);
        }
    }
}

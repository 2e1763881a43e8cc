/*
 * Manages a single waiting box in static fields. Show creates the box once and only updates its
 * text on later calls, while Close destroys it and clears the cancel state. The WWW overloads hand
 * the waiting to a separate runner object whose coroutine calls onDone when the request finishes.
 * When a cancel callback is given, Cancel_Click destroys that runner, which stops its coroutine
 * before onDone, then closes the box and calls the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 模态“请稍候”框，一直显示到 Close()。
/// 界面是 Resources/UI/UguiWaitingBox.xml，生成在当前场景里。
/// </summary>
public static class UguiWaitingBox
{
    // 当前显示的等待框（同一时间只有一个）
    private static GameObject Box;
    // 取消按钮的回调和它要停止的等待对象
    private static UnityAction CancelAction;
    private static GameObject CancelRunner;

    /// <summary>
    /// 显示等待框，直到调用 Close()
    /// </summary>
    public static void Show(string text)
    {
        if (Box == null)
        {
            Box = Object.Instantiate(Resources.Load("UI/UguiWaitingBox")) as GameObject;
            Box.name = "UguiWaitingBox";
            // The listener is added only when the box is created, so repeated Show calls never
            // stack Cancel_Click.
            Box.transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(Cancel_Click);
        }
        Box.transform.Find("Text").GetComponent<Text>().text = text;
        // 没有取消回调时不显示取消按钮
        CancelAction = null;
        CancelRunner = null;
        Box.transform.Find("Cancel").gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示等待框，等 www 完成后调用 onDone(www)
    /// </summary>
    public static void Show(string text, WWW www, UnityAction<WWW> onDone)
    {
        Show(text, www, onDone, null);
    }

    /// <summary>
    /// 显示等待框，等 www 完成后调用 onDone(www)；
    /// second 不为空时显示取消按钮，点击后关闭等待框、不再回调 onDone，并调用 second
    /// </summary>
    public static void Show(string text, WWW www, UnityAction<WWW> onDone, UnityAction second)
    {
        Show(text);
        // 等待放在单独的对象上，等待框被别处关闭时回调照样执行
        GameObject runnerObject = new GameObject();
        runnerObject.name = "UguiWaitingBoxRunner";
        WaitingRunner runner = runnerObject.AddComponent<WaitingRunner>();
        runner.StartCoroutine(runner.WaitFor(www, onDone));
        if (second != null)
        {
            CancelAction = second;
            // CancelRunner is set only when a cancel callback exists; a later plain Show clears
            // it, and the earlier runner then finishes and calls onDone as usual.
            CancelRunner = runnerObject;
            Box.transform.Find("Cancel").gameObject.SetActive(true);
        }
    }

    private static void Cancel_Click()
    {
        // The callback is copied first because Close clears CancelAction; reading it afterwards
        // would give null.
        UnityAction action = CancelAction;
        if (CancelRunner != null)
        {
            Object.Destroy(CancelRunner);
        }
        Close();
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 关闭等待框，没有打开时什么也不做
    /// </summary>
    public static void Close()
    {
        if (Box != null)
        {
            Box.SetActive(false);
            Object.Destroy(Box);
        }
        Box = null;
        CancelAction = null;
        CancelRunner = null;
    }

    /// <summary>
    /// 在帧循环里等待 WWW 完成后回调
    /// </summary>
    private class WaitingRunner : MonoBehaviour
    {
        public IEnumerator WaitFor(WWW www, UnityAction<WWW> onDone)
        {
            yield return www;
            // The runner destroys itself before calling onDone and leaves the box open; the box
            // stays until Close is called.
            Destroy(gameObject);
            if (onDone != null)
            {
                onDone(www);
            }
        }
    }
}

/*
 * Runs the task once on a new background thread at the given priority and reports keepWaiting
 * until it ends. isDone is volatile because the worker thread writes it while the main thread
 * reads it every frame.
 */
using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// 在工作线程上执行任务，协程 yield 它时一直等待到任务结束。
/// </summary>
public class WaitForThreadedTask : CustomYieldInstruction
{
    private volatile bool isDone;

    public WaitForThreadedTask(Action task, System.Threading.ThreadPriority priority)
    {
        Thread thread = new Thread(() =>
        {
            try
            {
                task();
            }
            catch (Exception e)
            {
                // 任务异常时也要结束等待，否则协程永远挂起
                Debug.Log(e.ToString());
            }
            finally
            {
                isDone = true;
            }
        });
        thread.Priority = priority;
        thread.IsBackground = true;
        thread.Start();
    }

    public override bool keepWaiting
    {
        get { return !isDone; }
    }
}

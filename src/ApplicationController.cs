/*
 * A single ApplicationController is created on demand and kept across scene loads, and from Start
 * it runs two independent 60-second polling loops. One loop compares UserDataHelper.ExpirationTime
 * with the clock and, once it has passed, returns to the Login scene and destroys the controller.
 * The other posts a request to GlobeClass.NetworkApi and reads the XML reply of scene ids and use
 * counts. It hands the entries that changed since the previous poll to a worker thread that writes
 * them through DataHelper, then replaces the GlobeClass.SceneClicks cache with the reply.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Xml;
using System;
using System.Collections.Generic;
using System.Threading;

public class ApplicationController : MonoBehaviour
{
    /// <summary>
    /// Stays null until the first CreatApplicationController call, which is what stops a second
    /// instance from being built.
    /// </summary>
    public static ApplicationController Init;

    /// <summary>
    /// Holds only the latest worker; each successful poll overwrites it, so OnDestroy can reach
    /// just that one thread.
    /// </summary>
    Thread UpdateClick;

    public static void CreatApplicationController()
    {
        // Repeated calls do nothing once Init is set, so every scene's Awake may call this freely.
        if (Init == null)
        {
            GameObject Game = new GameObject();
            Game.AddComponent<ApplicationController>();
            Game.name = "ApplicationController";
            Init = Game.GetComponent<ApplicationController>();
            DontDestroyOnLoad(Game);
        }
    }

    void Start()
    {
        StartCoroutine("GetUserExpirationTime");
        StartCoroutine("GetSceneClickCount");
    }

    /// <summary>
    /// 获取账户是否过期
    /// </summary>
    /// <returns></returns>
    IEnumerator GetUserExpirationTime()
    {
        // The first check happens only after 60 seconds, so an account that is already expired at
        // startup keeps running for that first minute.
        yield return new WaitForSeconds(60);
        if (UserDataHelper.ExpirationTime < DateTime.Now)
        {
            SceneManager.LoadScene("Login");
            // Destroying the GameObject stops both coroutines and runs OnDestroy, which aborts any
            // write still in progress.
            Destroy(this.gameObject);
        }
        else
        {
            // Repeats by nesting a new coroutine rather than looping; the outer one waits on the
            // inner, so the chain only unwinds on expiry or destruction.
            yield return StartCoroutine("GetUserExpirationTime");
        }
    }

    /// <summary>
    /// 获取场景使用记录
    /// </summary>
    /// <returns></returns>
    IEnumerator GetSceneClickCount()
    {
        yield return new WaitForSeconds(60);
        WWWForm message = new WWWForm();
        message.AddField("a", "sceneuse");
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        yield return NetworkObject;

        // On a network error the cache and database are left alone and the next attempt comes 60
        // seconds later.
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            XmlDocument XDT = new XmlDocument();
            XDT.LoadXml(NetworkObject.text);
            // Each child of the root note element is expected to carry id and usenum attributes.
            XmlNodeList nodes = XDT.SelectSingleNode("note").ChildNodes;

            Hashtable SceneCountList = new Hashtable();
            Hashtable UpdateList = new Hashtable();
            foreach (XmlNode node in nodes)
            {
                // Hashtable.Add throws if the reply repeats an id. Example: cache {"3":"10"},
                // reply id 3 usenum 12 queues ("3","12"), while usenum 10 queues nothing.
                SceneCountList.Add(node.Attributes["id"].Value, node.Attributes["usenum"].Value);
                // Only counts that differ from the cached value are queued for the database write; an id
                // the cache lacks counts as differing.
                if (node.Attributes["usenum"].Value != Convert.ToString(GlobeClass.SceneClicks[node.Attributes["id"].Value]))
                {
                    UpdateList.Add(node.Attributes["id"].Value, node.Attributes["usenum"].Value);
                }
            }
            // The writes run off the main thread so the coroutine never waits on the database.
            UpdateClick = new Thread(UpdateSceneClick);
            UpdateClick.Start(UpdateList);

            // The cache takes the whole reply right away, even before the worker finishes, so the
            // next poll compares against server values.
            GlobeClass.SceneClicks = SceneCountList;
        }
        yield return StartCoroutine("GetSceneClickCount");
    }

    /// <summary>
    /// 更新场景使用记录数据库
    /// </summary>
    /// <param name="List"></param>
    private void UpdateSceneClick(object List)
    {
        // Created inside the worker thread and closed in finally even if an update throws or the
        // thread is aborted.
        DataHelper Sql = new DataHelper();
        Hashtable UpdateList = (Hashtable)List;
        try
        {
            foreach(DictionaryEntry Entry in UpdateList)
            {
                Sql.UpdateSceneClick(Entry.Key.ToString(), Entry.Value.ToString());
            }
        }
        finally
        {
            Sql.Close();
        }
    }

    void OnDestroy()
    {
        if (UpdateClick != null)
        {
            // Abort interrupts any remaining updates; the finally block in UpdateSceneClick still
            // closes the connection.
            UpdateClick.Abort();
        }
    }

}

using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One process-wide setting for every test: data folders in a temporary folder, the replacement
// server on a free loopback port, and GlobeClass pointed at it before anything reads it.
public class AppFixture : IDisposable
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "showroom-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly int Port = FreePort();
    public static string ServerData { get { return Path.Combine(Root, "server"); } }

    static AppFixture()
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Root, "persistent"));
        Environment.SetEnvironmentVariable("UNITY_CACHE_PATH", Path.Combine(Root, "cache"));
        Environment.SetEnvironmentVariable("IMAGEPICKER_DIR", Path.Combine(Root, "photos"));
        Environment.SetEnvironmentVariable("SHOWROOM_SERVER", "http://127.0.0.1:" + Port);
    }

    public AppFixture()
    {
        ServerHost.Start(Port, ServerData);
    }

    public void Dispose()
    {
        ServerHost.Stop();
        EngineHost.Reset();
        try { Directory.Delete(Root, true); } catch (Exception) { }
    }

    // The server's current list version, as the sign-in would be told it.
    public static string ListVersion()
    {
        using (WebClient web = new WebClient())
        {
            byte[] reply = web.UploadValues(GlobeClass.NetworkApi, new NameValueCollection { { "a", "rlistxml" }, { "brandid", "20" }, { "username", "demo001" } });
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(reply));
            return doc.DocumentElement.GetAttribute("version");
        }
    }

    // The Player's start with an account that does not expire during the test: the data check
    // against the server's list (fetching what is missing), then Main.
    public static void StartToMain()
    {
        EngineHost.Reset();
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);
        Player.Start(ListVersion());
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Main") != null || EngineHost.Find("UguiMessageBox") != null, 60));
        if (EngineHost.Find("Main") == null)
        {
            Player.Click("UguiMessageBox/OK");
        }
        Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Main") != null, 60));
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }

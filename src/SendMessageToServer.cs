/*
 * Posts a fire-and-forget product-view record with the current user name, brand and product id to
 * the app's network API; the WWW is never kept, so neither its result nor its error is read.
 */
using UnityEngine;

/// <summary>
/// 把用户浏览的产品告知服务器（产品浏览统计）。
/// </summary>
public static class SendMessageToServer
{
    /// <summary>
    /// 把产品信息发送至服务器：POST a=productview，不等待回复，失败不影响使用。
    /// </summary>
    public static void SendProductMessage(string productId)
    {
        WWWForm message = new WWWForm();
        message.AddField("a", "productview");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("brandid", UserDataHelper.Brand);
        message.AddField("id", productId);
        // 请求在构造时即发出
        new WWW(GlobeClass.NetworkApi, message);
    }
}

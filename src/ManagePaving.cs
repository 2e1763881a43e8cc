/*
 * Lists the user's saved plans and starts an order from one of them. GetLocalPlan, also reached
 * through UpdatePlanList, reads plan rows from UserDataHelper.GetPlan, wraps each one as a
 * PlanItem with a path under persistentDataPath, and hands the list to the PlanPage on the
 * PlanPanel/Mask child. ShowCreatOrderByPlan looks up the plan's scene and posts an "ordergetcode"
 * request. On success it fills ManageOrderController.Init with values from the reply, then passes
 * it the plan details. Awake stores the first instance in the static UserPaving field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ManagePaving : MonoBehaviour {
    public GameObject PlanWindows;   //产品铺贴预案显示窗口
    /// <summary>
    /// Null until the first instance runs Awake; later instances never replace it.
    /// </summary>
    public static ManagePaving UserPaving;//静态对象实现单例

    /// <summary>
    /// 实现单例
    /// </summary>
    private void Awake()
    {
        if (UserPaving == null)
        {
            UserPaving = this;
        }
    }

    /// <summary>
    /// 清空方案清单
    /// </summary>
    /// <param name="List">方案清单的Rect对象</param>
    private void ClearList(RectTransform List)
    {

        // Destroy is deferred to the end of the frame, so indexes stay valid while the loop runs,
        // and DetachChildren then empties the transform at once.
        for (int i = 0; i < List.childCount; i++)  //已子级的数量为循环参数
        {
            Destroy(List.GetChild(i).gameObject);   //清除相应Gameobject对象
        }
        List.DetachChildren();  //将方案清单设置为空数组
        Resources.UnloadUnusedAssets();//卸载未使用的加载资源
    }

    /// <summary>
    /// 根据产品ID获取产品的类型
    /// </summary>
    /// <param name="parentid"></param>
    /// <returns></returns>
    private string GetTypeFromProduct(string parentid)
    {
        // Follows parentid links through ProductMenuNodes until it reaches a node whose parentid
        // is "6" and returns that node's title; it returns an empty string when no tid matches.
        var temp = string.Empty;
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {

            if (node.Attributes["tid"].Value == parentid)
            {
                if (node.Attributes["parentid"].Value == "6")
                {
                    temp = node.Attributes["title"].Value;
                    break;
                }
                else
                {

                    temp = GetTypeFromProduct(node.Attributes["parentid"].Value);
                    break;
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// 产品大图显示方法
    /// </summary>
    /// <param name="Btn"></param>
    private void ShowProduct(Button Btn)
    {

        // The first product whose upper-cased Title equals the upper-cased name of the button's
        // parent wins, and the loop stops there.
        foreach (var id in GlobeClass.Products.Keys)
        {
            var tempP = GlobeClass.Products[id];
            if (tempP.Title.ToUpper() == Btn.transform.parent.name.ToUpper())  //查找图片显示的产品与产品信息表中的产品的编码是否相同                           
            {
                var title = tempP.Title;  //获取产品标题
                var size = tempP.Size;   //获取产品尺寸

                var prInfor = string.Empty;
                if (!string.IsNullOrEmpty(title))
                {
                    prInfor = "产品编号：" + title + "        ";
                }
                if (!string.IsNullOrEmpty(size))
                {
                    prInfor = prInfor + "产品尺寸：" + size;
                }
                var bigImageUrl = "file://" + GlobeClass.EscapeURL(tempP.BigImage);//大图路径
                uguiShowProduct.Show(bigImageUrl, prInfor, false);  //显示大图
                break;      //完成切换，并中止循环   

            }
        }
    }

    /// <summary>
    /// 显示定制按钮方法
    /// </summary>
    /// <param name="Btn"></param>
    public void ShowCreatOrderByPlan(Button Btn)
    {
        // The parent name must contain '*'; the text between the first and second '*' is the plan
        // name, so "item*myplan" gives "myplan". A name without '*' makes index 1 throw
        // IndexOutOfRangeException.
        var Plan_Name = Btn.transform.parent.name.Split('*')[1];
        var Scene_Number = Btn.transform.parent.Find("SceneNumber").GetComponent<Text>().text;
        var SceneTable = DataHelper.SelectSceneBySceneNumber(Scene_Number);
        var XmlPath =GlobeClass.GetUserPlan_Path()+ "/" + Plan_Name;
        // With no scene row, a message reports the missing data and no request is sent.
        if (SceneTable.Rows.Count>0)
        {
            var Size = SceneTable.Rows[0]["scene_text"].ToString();
            WWWForm message = new WWWForm();//通过WWWForm类提交请求
            message.AddField("a", "ordergetcode");
            message.AddField("username", UserDataHelper.User_Name);
            message.AddField("uuid", GlobeClass.MD5Encrypt(GlobeClass.GetDeviceId()));
            WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
           UguiWaitingBox.Show("处理中...", NetworkObject, (ResultWWW) =>
            {
               UguiWaitingBox.Close();
               if (string.IsNullOrEmpty(ResultWWW.error))
                {
                    // The reply is a list of fields separated by '*'. Example: "1*b*a*q*1.5" sets
                    // BindingUrl "b", AddUrl "a", QRId "q" and PriceRatio 1.5. For "-1", field 1
                    // is shown as a message, and any other code does nothing.
                    var Result = ResultWWW.text.Split('*');
                    switch (Result[0])
                    {
                        case "-1":
                            UguiMessageBox.Show("提示", Result[1]);
                            break;
                        case "1":

                            ManageOrderController.Init.AddUrl = Result[2];
                            ManageOrderController.Init.BindingUrl = Result[1];
                            ManageOrderController.Init.QRId = Result[3];
                            // float.Parse throws when field 4 is not a number, and
                            // SetOrderInformation is then never reached.
                            ManageOrderController.Init.PriceRatio =float.Parse(Result[4]);
                            ManageOrderController.Init.SetOrderInformation(Plan_Name, Size, Scene_Number, XmlPath);
                            Debug.Log(ResultWWW.text);
                            break;
                    }

                }
                else
                {
                    UguiMessageBox.Show("提示", "服务器连接失败，请重试");
                }
            });

        }
        else
        {
            UguiMessageBox.Show("提示", "缺少数据，暂无法打开");
        }
       
    }

    /// <summary>
    /// 更新方案列表
    /// </summary>
    public void UpdatePlanList()
    {
        GetLocalPlan();  //读取本地方案数据
    }

    /// <summary>
    /// 4、获取本地方案信息
    /// </summary>
    public void GetLocalPlan()
    {
        var Items = new ArrayList();//创建一个数组用来装数据
        var PlanData = UserDataHelper.GetPlan(); //读取数据库中的方案信息
        // A null result leaves the current page unchanged, while a table with no rows still calls
        // SetItems with an empty list.
        if (PlanData != null)
        {
            for (int i = 0; i < PlanData.Rows.Count; i++)//方案条目与数据库中信息相同
            {
                string Id = PlanData.Rows[i]["id"].ToString(); //获取方案ID
                string Name = PlanData.Rows[i]["plan_name"].ToString();//获取方案名称
                string SceneNumber = PlanData.Rows[i]["scene_number"].ToString();//获取场景编号
                string Time = PlanData.Rows[i]["plan_time"].ToString();//获取方案创建时间
                // For user "u1" and plan "p", this gives persistentDataPath + "/User/u1/Plan/p".
                var Path = Application.persistentDataPath + "/User" + "/" + UserDataHelper.User_Name + "/Plan" + "/" + Name;
                Items.Add(new PlanItem(Id, Name, SceneNumber, Path, Time));
            }
            transform.FindChild("PlanPanel/Mask").GetComponent<PlanPage>().SetItems(Items);
        }
    }
}

/// <summary>
/// Holds one saved plan as plain strings; as a struct it is copied by value into the ArrayList.
/// </summary>
public struct PlanItem
{
    public string Plan_Id;
    public string Plan_Name;
    public string Scene_Number;
    public string Plan_Path;
    public string Plan_Time;
    public PlanItem(string plan_id, string plan_name, string scene_number, string plan_path, string plan_time)
    {
        Plan_Id = plan_id;
        Plan_Name = plan_name;
        Scene_Number = scene_number;
        Plan_Path = plan_path;
        Plan_Time = plan_time;
    }
}

/*
 * Builds a product window from an order XML file. LoadPaving starts a coroutine that clears the
 * list, downloads the XML and groups each child of the "note" element by its objectname attribute.
 * For each group it makes a PavingBase row with a thumbnail picked by paving type. Under that row
 * it adds a PackageBase row for each product name found in GlobeClass.Products, waits for that
 * row's thumbnail, and wires its image button to ShowProduct, which opens the big image of the
 * product whose Title matches the row name. When loading ends the order window is hidden and the
 * product window shown; BackOrderWindows reverses this and clears the list again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Xml;

public class ManageOrderPaving : MonoBehaviour
{
    public GameObject PackageWindows;  //产品窗口
    public GameObject OrderWindows;  //订单窗口
    /// <summary>
    /// Parent of every PavingBase row; it is emptied at the start of each load and again when
    /// returning to the order window.
    /// </summary>
    public RectTransform PavingList;  //订单成品清单

    /// <summary>
    /// 加载订单成品信息
    /// </summary>
    /// <param name="url">订单XML文件路径</param>
    public void LoadPaving(string url)
    {
        // Each call starts its own coroutine on this MonoBehaviour, so the load runs over several
        // frames and stops if this object is disabled or destroyed.
        StartCoroutine(CreatPavingInformation(url));
    }

    /// <summary>
    /// 创建订单成品信息表
    /// </summary>
    /// <param name="xmlpath">订单dom文件路径</param>
    private IEnumerator CreatPavingInformation(string xmlpath)
    {
        UguiWaitingBox.Show("信息加载中...");  //显示加载窗口
        ClearList(PavingList); //清空成品清单
        // Puts the list content back at its origin so a new load is not shown at the old scroll
        // offset.
        PavingList.anchoredPosition = new Vector2(0, 0);  //重置清单底部位置
        WWW LoadXml = new WWW(xmlpath); //通过www类读取xml文件
        yield return LoadXml;  //等加载完xml文件之后运行代码
        if (string.IsNullOrEmpty(LoadXml.error))  //判断网络地址无异常
        {
            XmlDocument xmldoc = new XmlDocument();  //通过XmlDocument类创建XML解析
            xmldoc.LoadXml(LoadXml.text);  //通过xml文件加载解析器
            // If the XML has no "note" element, SelectSingleNode returns null and reading
            // ChildNodes throws, which ends the coroutine before the windows switch or the waiting
            // box closes.
            XmlNodeList pavnodes = xmldoc.SelectSingleNode("note").ChildNodes;  //获取订单中所有铺贴信息
            Hashtable PavingModes = new Hashtable();  //creat被拆分的铺贴信息组件
            foreach (XmlNode node in pavnodes)  //从xml文件中拆分铺贴信息组件
            {
                ArrayList pns = new ArrayList();  //创建产品名数组
                // Example: productnames "A$B$C" gives three entries, A, B and C; an empty
                // attribute splits into one empty string, so the list still has one entry.
                for (int i = 0; i < node.Attributes["productnames"].Value.Split('$').Length; i++)  //因组合铺贴中由多个数据集合而成，我以"$"隔开
                {
                    pns.Add(node.Attributes["productnames"].Value.Split('$')[i]);  //产品名中不需要存储$，只需要产品名和对应产品数据
                }
                // Hashtable.Add throws on a key it already holds, so each node's objectname must
                // be unique within the file.
                PavingModes.Add(node.Attributes["objectname"].Value, new ModePavingInformation(node.Attributes["pavingname"].Value, node.Attributes["pavingnum"].Value, pns));  //添加到Hashtable中，Key对应objectname，ModePavingInformation为Value
            }

            // Hashtable enumeration order is not guaranteed to follow the XML order, so rows may
            // not appear in file order.
            foreach (DictionaryEntry entry in PavingModes)  //此时我们获取到了铺贴信息组件的集合
            {
                ModePavingInformation paving = (ModePavingInformation)entry.Value;//读取"Value"值，也就是铺贴信息
                // Split always returns at least one element, so every node parsed above passes
                // this check.
                if (paving.ProductNames.Count > 0)//如果铺贴信息中还存在铺贴产品数据
                {
                    //加载iTem模板
                    GameObject pav = Instantiate(Resources.Load("Manage/PavingBase"))as GameObject;
                    pav.transform.SetParent(PavingList, false);//载入成品清单中
                    // PavingNum is also the file name of the thumbnail loaded below.
                    pav.name = paving.PavingNum; //将组件命名为场景编号
                    pav.transform.localScale = new Vector3(1f, 1f, 1f);//父级对象，缩放设置为1比例原组件不变
                    // The name goes on the first line and the upper-cased number on the second; a
                    // number "ab12" shows as "AB12".
                    pav.transform.FindChild("PavingText").GetComponent<Text>().text = paving.PavingName + "\n" + paving.PavingNum.ToUpper();//设置文本
                    //根据铺贴类型显示缩微图
                    switch (paving.PavingName)
                    {
                        // Each of the four known paving types reads from its own image folder,
                        // using PavingNum in its original case plus ".jpg"; any other PavingName
                        // keeps the template's texture.
                        case "常规铺贴":
                            pav.transform.FindChild("PavingImage").GetComponent<RawImage>().texture = GlobeClass.LoadTextureByPath(80,80, GlobeClass.GetConventionImage_Path() + "/" + paving.PavingNum + ".jpg"); //加载图片，根据铺贴类型加载不同文件夹图片   
                            break;
                        case "组合铺贴":
                            pav.transform.FindChild("PavingImage").GetComponent<RawImage>().texture = GlobeClass.LoadTextureByPath(80, 80, GlobeClass.GetHuapianImage_Path() + "/" + paving.PavingNum + ".jpg"); //加载图片，根据铺贴类型加载不同文件夹图片   
                            break;
                        case "不规则铺贴":
                            pav.transform.FindChild("PavingImage").GetComponent<RawImage>().texture = GlobeClass.LoadTextureByPath(80, 80, GlobeClass.GetIrregularImage_Path() + "/" + paving.PavingNum + ".jpg"); //加载图片，根据铺贴类型加载不同文件夹图片   
                            break;
                        case "拼花":
                            pav.transform.FindChild("PavingImage").GetComponent<RawImage>().texture = GlobeClass.LoadTextureByPath(80, 80, GlobeClass.GetPinhuaImage_Path() + "/" + paving.PavingNum + ".jpg"); //加载图片，根据铺贴类型加载不同文件夹图片   
                            break;

                    }
                    // Product names missing from GlobeClass.Products are skipped without notice,
                    // so a row can end up with fewer products than names.
                    for (int i = 0; i < paving.ProductNames.Count; i++)  //这里是加载铺贴产品信息
                    {
                        string pid = paving.ProductNames[i].ToString();  //获取产品ID
                        if (GlobeClass.Products.ContainsKey(pid)) //如果产品表中包括该产品
                        {
                            ProductData data = GlobeClass.Products[pid]; //根据产品ID，获取对应的产品信息
                            GameObject pack = Instantiate(Resources.Load("Manage/PackageBase"))as GameObject;  //加载产品模板
                            pack.name = data.Title;  //名称设置为产品名称
                            pack.transform.FindChild("ProductName").GetComponent<Text>().text = data.Title;  //产品名称
                            pack.transform.FindChild("ProductType").GetComponent<Text>().text = data.PTitle;  //产品类型
                            pack.transform.FindChild("ProductSize").GetComponent<Text>().text = data.Size;  //尺寸信息
                            //加载产品缩微图
                            WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.MinImage));  //通过www类读取产品缩微图
                            // Waiting inside the loop loads thumbnails one at a time, so the
                            // products are added in name order.
                            yield return LoadTexture;  //等加载完缩微图之后运行代码
                            // When the thumbnail fails to load, the product row is still added,
                            // keeping the template image.
                            if (string.IsNullOrEmpty(LoadTexture.error))
                            {
                                pack.transform.FindChild("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 80, 80);  //加载产品缩微图并显示对应图片
                            }
                            pack.transform.SetParent(pav.transform.FindChild("ProductList").transform, false);  //将产品组件添加到成品组件的子级中，作为其子级
                            pack.transform.localScale = new Vector3(1, 1, 1);//调整产品缩放比例
                            // ShowProduct compares the name of the clicked button's parent with
                            // product titles, which is why pack.name is set to data.Title above.
                            pack.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;//绑定按钮事件
                            LoadTexture.Dispose();
                            LoadTexture = null;
                        }
                    }
                    yield return null;
                    // After waiting one frame, a row that received no products shows the Message
                    // text instead.
                    if (pav.transform.FindChild("ProductList").transform.childCount==0)
                    {
                        pav.transform.FindChild("Message").GetComponent<Text>().text = "该产品已经下架";
                        pav.transform.FindChild("Message").gameObject.SetActive(true);
                    }
                }

            }

        }
        else
        {
            Debug.Log(LoadXml.error);  //通过debug类输出查询结果
        }
        // Runs on both the success and the error path, so the download is released either way.
        LoadXml.Dispose();
        Resources.UnloadUnusedAssets();//卸载未使用的加载资源
        // The windows switch even after an XML error, which leaves an empty product window.
        OrderWindows.SetActive(false);  //关闭订单窗口
        PackageWindows.SetActive(true);  //显示产品窗口
        UguiWaitingBox.Close();
    }

    /// <summary>
    /// 清空成品清单
    /// </summary>
    /// <param name="List">成品清单的Rect对象</param>
    private void ClearList(RectTransform List)
    {
      
        // Destroy takes effect only at the end of the frame, so childCount does not shrink during
        // this loop and every child is visited; DetachChildren then empties the transform at once,
        // so new rows can be added in the same frame.
        for (int i = 0; i < List.childCount; i++)  //已子级的数量为循环参数
        {
            Destroy(List.GetChild(i).gameObject);   //清除相应Gameobject对象
        }
        List.DetachChildren();  //将成品清单设置为空数组
        Resources.UnloadUnusedAssets();//卸载未使用的加载资源
    }

    /// <summary>
    /// 根据产品ID获取产品的类型
    /// </summary>
    /// <param name="parentid"></param>
    /// <returns></returns>
    private string GetTypeFromProduct(string parentid)
    {
        // Finds the menu node whose tid equals the id and returns its title if its parentid is
        // "6"; otherwise it recurses on that parentid. Example: tid 12 with parent 9, and tid 9
        // with parent 6 titled X, gives X. If no tid matches, the result is an empty string.
        var temp = string.Empty;
        foreach (XmlNode node in GlobeClass.ProductMenuNodes)
        {
         
            if (node.Attributes["tid"].Value == parentid)
            {
                if (node.Attributes["parentid"].Value == "6")
                {
                    temp =node.Attributes["title"].Value;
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

        // Linear search over all products, matching titles without regard to case through ToUpper;
        // the first match opens its big image, and no match does nothing.
        foreach (var id in GlobeClass.Products.Keys)
        {
            var product = GlobeClass.Products[id];
            if (product.Title.ToUpper() == Btn.transform.parent.name.ToUpper())  //查找图片显示的产品与产品信息表中的产品的编码是否相同                           
            {
                var title = product.Title;  //获取产品标题
                var size = product.Size;   //获取产品尺寸

                var prInfor = string.Empty;
                if (!string.IsNullOrEmpty(title))
                {
                    // Number and size are joined on one line with spaces between them, and either
                    // part is left out when it is empty.
                    prInfor = "产品编号：" + title + "        ";
                }
                if (!string.IsNullOrEmpty(size))
                {
                    prInfor = prInfor + "产品尺寸：" + size;
                }
                var bigImageUrl = "file://" + GlobeClass.EscapeURL(product.BigImage);//大图路径
                uguiShowProduct.Show(bigImageUrl,prInfor,false);  //显示大图
                break;      //完成切换，并中止循环   

            }
        }
    }

    /// <summary>
    /// 返回订单
    /// </summary>
    public void BackOrderWindows()
    {
        PackageWindows.SetActive(false);  //关闭产品窗口
        // Clearing here releases the rows while the order window is shown, rather than waiting for
        // the next load.
        ClearList(PavingList);  //清空铺贴列表
        OrderWindows.SetActive(true);  //显示订单窗口
        Resources.UnloadUnusedAssets();//卸载未使用的加载资源
    }
}

/*
 * Keeps process-wide data and helpers: the server address, the local folder layout under
 * persistentDataPath, and brand data read from XML files in the brand folder or, for scene click
 * counts, from a DataHelper table. Menu nodes, products and scene clicks load on first read
 * through their properties, while scene types, ProductInMode and prices are filled only by
 * explicit calls. UnLoadData resets all of them so the next user reloads. Folder getters create
 * their directories on every call, and the texture helpers copy pixels by nearest-point sampling
 * into new RGB24 textures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

/// <summary>
/// 全局数据：服务器地址、本地目录、产品目录与价格表等品牌数据，以及常用工具方法。
/// </summary>
public static class GlobeClass
{
    #region 全局变量

    /// <summary>
    /// 服务器地址（设置 SHOWROOM_SERVER，默认本机），产品二维码链接以它开头
    /// </summary>
    public static string NetworkUrl = GetServerUrl();
    /// <summary>
    /// 接口地址，所有表单请求 POST 到这里
    /// </summary>
    public static string NetworkApi = NetworkUrl + "/api";
    /// <summary>
    /// 程序版本，rlistxml 的 appversion
    /// </summary>
    public static string AppVersion = "1.0.0";
    /// <summary>
    /// IsEnableVR compares against this value, and Windows disables VR.
    /// </summary>
    public static FileDownloaded.AppPlatform App_Type = FileDownloaded.AppPlatform.Windows;
    /// <summary>
    /// 触摸屏电脑
    /// </summary>
    public static bool IsTouch = false;

    /// <summary>
    /// 当前打开的三维场景编号
    /// </summary>
    public static string OpenSceneName = string.Empty;
    /// <summary>
    /// 叠加加载前的活动场景
    /// </summary>
    public static string HideScene = string.Empty;
    /// <summary>
    /// 当前场景的尺寸文本 "WxH"
    /// </summary>
    public static string OpenSceneSize = string.Empty;
    /// <summary>
    /// "我的产品" 菜单 id
    /// </summary>
    public static string UserProductPid = "99";

    /// <summary>
    /// Null means not loaded. The SceneClicks getter fills it, and setting null through the
    /// property forces a reload on the next read.
    /// </summary>
    private static Hashtable sceneClicks;
    /// <summary>
    /// 场景 id → 使用次数。第一次读取时从场景表（scene_clicksum）装入。
    /// </summary>
    public static Hashtable SceneClicks
    {
        get
        {
            if (sceneClicks == null)
            {
                sceneClicks = LoadSceneClicks();
            }
            return sceneClicks;
        }
        set { sceneClicks = value; }
    }

    /// <summary>
    /// 价格表：大写 key → price 节点
    /// </summary>
    public static Hashtable SceneModePrice;
    /// <summary>
    /// 场景类型（parentid 0 功能空间，1 风格）
    /// </summary>
    public static XmlNodeList SceneTypeNodes;

    private static XmlNodeList productMenuNodes;
    /// <summary>
    /// 产品菜单，第一次读取时装入
    /// </summary>
    public static XmlNodeList ProductMenuNodes
    {
        get
        {
            if (productMenuNodes == null)
            {
                // Loads the menu and the products together, so reading either property fills both.
                SetProductMenuAndContent();
            }
            return productMenuNodes;
        }
    }

    private static Dictionary<string, ProductData> products;
    /// <summary>
    /// 产品 Id → 产品，第一次读取时装入
    /// </summary>
    public static Dictionary<string, ProductData> Products
    {
        get
        {
            if (products == null)
            {
                SetProductMenuAndContent();
            }
            return products;
        }
    }

    /// <summary>
    /// 场景编号 → (产品 Id → 可铺贴的面类型，如 "DM,QM")
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> ProductInMode;

    #endregion

    #region 数据加载

    /// <summary>
    /// 场景类型 scenetype.xml
    /// </summary>
    public static void GetSceneType()
    {
        SceneTypeNodes = LoadBrandXml("scenetype.xml").SelectNodes("note/type");
    }

    /// <summary>
    /// 产品菜单 menu.xml 与产品 products.xml、用户产品 products_content.xml
    /// </summary>
    public static void SetProductMenuAndContent()
    {
        // The menu is set before ResetProductContent so that GetMenuTitle can look up parent
        // titles in it instead of reading menu.xml again.
        productMenuNodes = LoadBrandXml("menu.xml").SelectNodes("note/menu");
        ResetProductContent();
    }

    /// <summary>
    /// 重新装入全部产品
    /// </summary>
    public static void ResetProductContent()
    {
        // Builds a fresh dictionary and swaps it in at the end, rather than editing the dictionary
        // that callers already hold.
        Dictionary<string, ProductData> list = new Dictionary<string, ProductData>();
        string brandPath = GetBrand_FilePath();
        foreach (XmlNode node in LoadBrandXml("products.xml").SelectNodes("note/product"))
        {
            string id = Attr(node, "id");
            if (id == string.Empty)
            {
                // Products without an id are skipped. A repeated id overwrites the earlier entry
                // because the indexer assigns.
                continue;
            }
            string parentid = Attr(node, "parentid");
            string ptitle = Attr(node, "ptitle");
            if (ptitle == string.Empty)
            {
                // An empty ptitle falls back to the title of the menu whose tid equals parentid,
                // or to string.Empty if none matches.
                ptitle = GetMenuTitle(parentid);
            }
            list[id] = new ProductData(id, Attr(node, "title"), Attr(node, "producttype"), ptitle, parentid,
                LocalPath(brandPath, Attr(node, "minimage")), LocalPath(brandPath, Attr(node, "bigimage")),
                LocalPath(brandPath, Attr(node, "putieimage")), LocalPath(brandPath, Attr(node, "touguangimage")),
                Attr(node, "price"), Attr(node, "singleprice"), Attr(node, "size"), new List<string>(), new List<PeiJian>());
        }

        //用户自己的产品
        string userPath = GetUserProduct_Path();
        // LoadXml returns an empty note document when the file is missing, so a user without
        // products of their own adds nothing.
        XmlDocument userDoc = LoadXml(userPath + "/products_content.xml");
        string userTitle = GetMenuTitle(UserProductPid);
        foreach (XmlNode node in userDoc.SelectNodes("note/*"))
        {
            string id = Attr(node, "cid");
            if (id == string.Empty)
            {
                continue;
            }
            string title = Attr(node, "title");
            if (title == string.Empty)
            {
                title = id;
            }
            // The src image serves as both the big image and the paving image, puthumb is the
            // small image, and there is no touguang image.
            string image = LocalPath(userPath, Attr(node, "src"));
            string singleprice = Attr(node, "singleprice");
            if (singleprice == string.Empty)
            {
                // A missing singleprice becomes "0", while price and size stay empty if they are
                // absent.
                singleprice = "0";
            }
            list[id] = new ProductData(id, title, "public", userTitle, UserProductPid,
                LocalPath(userPath, Attr(node, "puthumb")), image, image, string.Empty,
                Attr(node, "price"), singleprice, Attr(node, "size"), new List<string>(), new List<PeiJian>());
        }
        products = list;
    }

    /// <summary>
    /// 场景可用产品 lookupdatabase.xml
    /// </summary>
    public static void GetProductInMode()
    {
        Dictionary<string, Dictionary<string, string>> modes = new Dictionary<string, Dictionary<string, string>>();
        foreach (XmlNode scene in LoadBrandXml("lookupdatabase.xml").SelectNodes("note/scene"))
        {
            string number = Attr(scene, "number");
            // Repeated scene elements with the same number merge into one map, and a product
            // listed twice keeps the last type.
            if (!modes.ContainsKey(number))
            {
                modes.Add(number, new Dictionary<string, string>());
            }
            foreach (XmlNode product in scene.SelectNodes("product"))
            {
                modes[number][Attr(product, "id")] = Attr(product, "type");
            }
        }
        ProductInMode = modes;
    }

    /// <summary>
    /// 价格表 price.xml
    /// </summary>
    public static void GetSceneModePrice()
    {
        Hashtable prices = new Hashtable();
        foreach (XmlNode node in LoadBrandXml("price.xml").SelectNodes("note/price"))
        {
            // Keys are upper-cased here, so lookups must upper-case their key as well. A later
            // duplicate key replaces the earlier node.
            prices[Attr(node, "key").ToUpper()] = node;
        }
        SceneModePrice = prices;
    }

    /// <summary>
    /// 退出登录时清除已加载的数据
    /// </summary>
    public static void UnLoadData()
    {
        // Clearing the backing fields makes the lazy properties reload for the next user instead
        // of serving the previous user's data.
        productMenuNodes = null;
        products = null;
        ProductInMode = null;
        SceneModePrice = null;
        SceneTypeNodes = null;
        sceneClicks = null;
        OpenSceneName = string.Empty;
        HideScene = string.Empty;
        OpenSceneSize = string.Empty;
        PlanController.IsLoadPlan = false;
        PlanController.LoadPlanName = string.Empty;
    }

    private static Hashtable LoadSceneClicks()
    {
        Hashtable clicks = new Hashtable();
        DataTable table = DataHelper.GetSceneClick();
        if (table != null)
        {
            foreach (DataRow row in table.Rows)
            {
                // Both the id and the count are stored as strings, so readers must parse the
                // count.
                clicks[row["id"].ToString()] = row["scene_clicksum"].ToString();
            }
        }
        return clicks;
    }

    private static string GetServerUrl()
    {
        string url = Environment.GetEnvironmentVariable("SHOWROOM_SERVER");
        if (string.IsNullOrEmpty(url))
        {
            url = "http://127.0.0.1:8090";
        }
        return url.TrimEnd('/');
    }

    private static XmlDocument LoadBrandXml(string fileName)
    {
        return LoadXml(GetBrand_FilePath() + "/" + fileName);
    }

    /// <summary>
    /// 读取 xml 文件；文件不存在或无法解析时返回只有 note 根的空文档
    /// </summary>
    private static XmlDocument LoadXml(string path)
    {
        XmlDocument doc = new XmlDocument();
        // A null XmlResolver stops the parser from fetching external entities or DTDs that the
        // file references.
        doc.XmlResolver = null;
        if (File.Exists(path))
        {
            try
            {
                doc.Load(path);
                return doc;
            }
            catch (Exception e)
            {
                Debug.Log(path + ": " + e.Message);
                // A failed Load can leave partial content behind, so a fresh document is made
                // before the empty note root is loaded.
                doc = new XmlDocument();
            }
        }
        doc.LoadXml("<note/>");
        return doc;
    }

    private static string Attr(XmlNode node, string name)
    {
        // Nodes without attributes, such as text or comment nodes, have null Attributes. Both that
        // case and an absent attribute give string.Empty.
        XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
        return attribute == null ? string.Empty : attribute.Value;
    }

    private static string LocalPath(string folder, string file)
    {
        // An empty file name stays empty rather than becoming the bare folder path, so callers can
        // test for a missing image.
        return file == string.Empty ? string.Empty : folder + "/" + file;
    }

    private static string GetMenuTitle(string tid)
    {
        // Uses the loaded menu when there is one, and otherwise reads menu.xml again on each call.
        // The first node with a matching tid wins.
        foreach (XmlNode node in productMenuNodes ?? LoadBrandXml("menu.xml").SelectNodes("note/menu"))
        {
            if (Attr(node, "tid") == tid)
            {
                return Attr(node, "title");
            }
        }
        return string.Empty;
    }

    #endregion

    #region 本地目录

    private static string CreatePath(string path)
    {
        // Backslashes become forward slashes and trailing slashes are trimmed, so callers can
        // append "/name". CreateDirectory also creates any missing parent folders.
        path = path.Replace("\\", "/").TrimEnd('/');
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return path;
    }

    private static string GetUser_Path()
    {
        // This path is not passed through CreatePath, so the folder is created only through the
        // subfolder getters.
        return Application.persistentDataPath + "/User/" + UserDataHelper.User_Name;
    }

    /// <summary>
    /// 下载文件根目录
    /// </summary>
    public static string GetApp_FilePath()
    {
        return CreatePath(Application.persistentDataPath + "/App");
    }

    /// <summary>
    /// 品牌目录（zips.xml、index.html、产品数据）
    /// </summary>
    public static string GetBrand_FilePath()
    {
        return CreatePath(GetApp_FilePath() + "/" + UserDataHelper.Brand);
    }

    public static string GetBrand_TempPath()
    {
        return CreatePath(Application.persistentDataPath + "/Temp");
    }

    /// <summary>
    /// 场景文件 &lt;scene_number&gt;.unity3d
    /// </summary>
    public static string GetScene_Path()
    {
        return CreatePath(GetApp_FilePath() + "/scene");
    }

    /// <summary>
    /// 用户产品（products_content.xml 与图片）
    /// </summary>
    public static string GetUserProduct_Path()
    {
        return CreatePath(GetApp_FilePath() + "/user/" + UserDataHelper.User_Name);
    }

    public static string GetUser_VRPath()
    {
        return CreatePath(GetUser_Path() + "/VR");
    }

    public static string GetUserPlan_Path()
    {
        return CreatePath(GetUser_Path() + "/Plan");
    }

    /// <summary>
    /// 自定义花片（组合铺贴保存的图片）
    /// </summary>
    public static string GetZDYHP_Path()
    {
        return CreatePath(GetUser_Path() + "/ZDYHP");
    }

    /// <summary>
    /// 转角波打线图片
    /// </summary>
    public static string GetZJBDX_Path()
    {
        return CreatePath(GetUser_Path() + "/ZJBDX");
    }

    public static string GetConventionImage_Path()
    {
        return CreatePath(GetUser_Path() + "/Convention");
    }

    public static string GetHuapianImage_Path()
    {
        return CreatePath(GetUser_Path() + "/Huapian");
    }

    public static string GetIrregularImage_Path()
    {
        return CreatePath(GetUser_Path() + "/Irregular");
    }

    public static string GetPinhuaImage_Path()
    {
        return CreatePath(GetUser_Path() + "/Pinhua");
    }

    #endregion

    #region 工具方法

    /// <summary>
    /// 本地绝对路径转义，用于 "file://" 之后（保留 "/"）
    /// </summary>
    public static string EscapeURL(string path)
    {
        // Each segment is escaped separately and then rejoined, so spaces and other reserved
        // characters are percent-encoded while the separators survive. For example, "C:\a b\x.jpg"
        // gives "C%3A/a%20b/x.jpg".
        string[] parts = path.Replace("\\", "/").Split('/');
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = Uri.EscapeDataString(parts[i]);
        }
        return string.Join("/", parts);
    }

    /// <summary>
    /// 按 width×height 生成 Sprite
    /// </summary>
    public static Sprite CreatSprite(Texture2D tex, int width, int height)
    {
        Texture2D scaled = ScaleTexture(tex, width, height, false);
        // The pivot is the center, and the sprite covers the whole scaled texture.
        return Sprite.Create(scaled, new Rect(0, 0, scaled.width, scaled.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 铺贴用贴图：RGB24、多级纹理、各向异性 16、负 mip 偏移、三线性过滤
    /// </summary>
    public static Texture2D ApplyTextureByTexture(Texture2D tex)
    {
        // Copies at the original size with a mip chain. The negative bias makes sampling pick
        // sharper mip levels at a distance.
        Texture2D texture = ScaleTexture(tex, tex.width, tex.height, true);
        texture.anisoLevel = 16;
        texture.mipMapBias = -1.5f;
        texture.filterMode = FilterMode.Trilinear;
        return texture;
    }

    /// <summary>
    /// 腰线用多级纹理贴图，保留原名
    /// </summary>
    public static Texture2D ApplyTextureByTextureOfMips(Texture2D tex)
    {
        Texture2D texture = ApplyTextureOfMips(tex);
        texture.name = tex.name;
        return texture;
    }

    /// <summary>
    /// 多级纹理贴图（透光背景墙等），调用方命名
    /// </summary>
    public static Texture2D ApplyTextureOfMips(Texture2D tex)
    {
        Texture2D texture = ScaleTexture(tex, tex.width, tex.height, true);
        texture.anisoLevel = 16;
        texture.filterMode = FilterMode.Trilinear;
        // Repeat wrapping lets UV values beyond 0..1 tile the texture.
        texture.wrapMode = TextureWrapMode.Repeat;
        return texture;
    }

    /// <summary>
    /// 读取本地图片并缩放到 width×height；文件不存在时返回 null
    /// </summary>
    public static Texture LoadTextureByPath(int width, int height, string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
        // LoadImage decodes PNG or JPG bytes and resizes the 2x2 texture to the image's size.
        // Bytes that cannot be decoded make this method return null.
        if (!texture.LoadImage(File.ReadAllBytes(path)))
        {
            return null;
        }
        // A width or height of zero or less keeps the image's own size, because ScaleTexture falls
        // back to the source dimensions.
        return ScaleTexture(texture, width, height, false);
    }

    /// <summary>
    /// 复制贴图像素到 width×height 的新贴图（最近点采样）
    /// </summary>
    private static Texture2D ScaleTexture(Texture2D tex, int width, int height, bool mipChain)
    {
        int sw = tex.width;
        int sh = tex.height;
        if (width <= 0 || height <= 0)
        {
            width = sw;
            height = sh;
        }
        Color[] source = tex.GetPixels(0, 0, sw, sh);
        Color[] target = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            // Integer division floors, which picks the nearest lower source row. For example, with
            // sh 100 and height 40, y 39 gives 39*100/40 = 97.
            int sy = y * sh / height;
            for (int x = 0; x < width; x++)
            {
                // Both arrays store rows from the bottom up, so an index is the row times the
                // width plus the column.
                target[y * width + x] = source[sy * sw + x * sw / width];
            }
        }
        // RGB24 drops any alpha channel in the source.
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, mipChain);
        texture.SetPixels(target);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// VR 眼镜模式只在手机上提供
    /// </summary>
    public static bool IsEnableVR()
    {
        // Every platform value other than Windows enables VR.
        return App_Type != FileDownloaded.AppPlatform.Windows;
    }

    /// <summary>
    /// 预算合计：产品合计按实际面积（width×height）与参考尺寸 size（"WxH"，可带 mm）的面积比换算
    /// </summary>
    public static float JSTotal(string size, float productTotal, float width, float height)
    {
        if (string.IsNullOrEmpty(size))
        {
            return productTotal;
        }
        // Normalizes the size text before splitting it: it is lower-cased, "mm" is removed, and
        // "×" or "*" becomes "x". For example, "800×800mm" becomes "800x800".
        string[] sizes = size.ToLower().Replace("mm", string.Empty).Replace("×", "x").Replace("*", "x").Split('x');
        float sizeWidth;
        float sizeHeight;
        if (sizes.Length != 2
            || !float.TryParse(sizes[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sizeWidth)
            || !float.TryParse(sizes[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sizeHeight)
            || sizeWidth <= 0 || sizeHeight <= 0)
        {
            // Anything other than exactly two positive numbers leaves the total unscaled.
            return productTotal;
        }
        // Scales the total by the area ratio. For example, a total of 100 with size 800x800 and a
        // 1600x800 area gives 100 * 1280000 / 640000 = 200.
        return productTotal * (width * height) / (sizeWidth * sizeHeight);
    }

    /// <summary>
    /// MD5（小写十六进制）
    /// </summary>
    public static string MD5Encrypt(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder builder = new StringBuilder();
            foreach (byte b in hash)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte hash becomes 32
                // characters.
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// 本机标识
    /// </summary>
    public static string GetDeviceId()
    {
        return Environment.MachineName;
    }

    /// <summary>
    /// 取地址中的参数值，没有时返回 string.Empty
    /// </summary>
    public static string GetUrlParameter(string url, string name)
    {
        // The query starts after the first '?' and ends before any '#'. With no '?', there are no
        // parameters.
        int start = url.IndexOf('?');
        if (start < 0)
        {
            return string.Empty;
        }
        string query = url.Substring(start + 1);
        int hash = query.IndexOf('#');
        if (hash >= 0)
        {
            query = query.Substring(0, hash);
        }
        foreach (string pair in query.Split('&'))
        {
            int equal = pair.IndexOf('=');
            string key = equal < 0 ? pair : pair.Substring(0, equal);
            // Keys are compared after unescaping and are case-sensitive, and the first matching
            // pair wins. A key without '=' returns string.Empty.
            if (Uri.UnescapeDataString(key) == name)
            {
                // '+' becomes a space before unescaping, as in form encoding. For example,
                // "?q=a+b%21" gives "a b!".
                return equal < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equal + 1).Replace('+', ' '));
            }
        }
        return string.Empty;
    }

    #endregion
}

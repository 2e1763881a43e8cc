/*
 * Prepares a loaded scene template at startup. Awake fills global product data, sets the UV size
 * and keeps the first instance as the static ModeClass. Start activates the requested scene and
 * hides the root objects of another scene. It then runs StartMode to swap shaders, record which
 * "House" objects carry ZhuanFeng data, fill missing textures from product data and remove
 * "ZhuanFeng" layer objects. Last, it instantiates the shared prefabs, adding a VR button only for
 * panoramic inside-orbit scenes with VR enabled. The lookup helpers search children of ModeParent,
 * which is assigned only in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Pair of indices stored per object in HaveZhuanFeng; StartMode records every entry as (0, 0).
/// </summary>
public struct ZhuanFeng
{
    public int ZhuanFengIndex;
    public int ColorIndex;
    public ZhuanFeng(int zfIndex, int colorIndex)
    {
        ZhuanFengIndex = zfIndex;
        ColorIndex = colorIndex;
    }
}
public class ModeStaticClass : MonoBehaviour
{
    public static ModeStaticClass ModeClass;//模板静态类
    public GameObject LocationObject;//全景模板所在位置图游标
    public RawImage Shadow;//渲染云的组件
    public RawImage Reflection;//渲染纸的组件
    public GameObject ShadowGO;//云GO
    public GameObject ReflectionGO;//纸GO
    public GameObject ImageList;//存放着2个image的GO
    public GameObject JiaJu;//存放着家具图片的中间Image
    public int SceneUVSizeIndex;//设置大小的下拉列表，因为选项顺序变动，所以提出来设置
    public bool FloorRatain;//是否剔除地板,地板半透明
    public bool IsFuX;//水平翻转
    public bool IsFuY;//垂直翻转
    public float JiaoDU;//角度
    public RawImage[] TypeImageList;//6种类型的image图
    public bool IsPanoramic;//是否为全景
    public bool IsPSB;//是否使用psb加载数据
    public float ReflectionDepth = 0.5f;//纸的见光度
    public bool IsEnableShadow = true;//渲染玻璃物品所需云是否开启，默认开启
    public CameraOrbit CameraOrbitController;
    /// <summary>
    /// Keys are object names filled by StartMode; Hashtable.Add throws if the same name is added a
    /// second time.
    /// </summary>
    public Hashtable HaveZhuanFeng = new Hashtable();//用来存储场景纸的数据，key-用来设置场景纸纸和清空场景纸时千万要判断这个物体是否被设置过场景纸 
    public Transform ModeParent;//模板
    /// <summary>
    /// The global setup calls run on every instance, before the singleton check, so a duplicate
    /// still repeats them before it is destroyed.
    /// </summary>
    void Awake()
    {
        GlobeClass.SetProductMenuAndContent();
        GlobeClass.GetProductInMode();
        SceneModeUVSize.SetSceneSize(SceneUVSizeIndex);
        if (ModeClass == null)
        {
            ModeClass = this;
        }
        else { Destroy(gameObject);}
    }
    /// <summary>
    /// Looks up a child of ModeParent by name and returns null when absent; ModeParent must already
    /// be set, so it only works from Start onward.
    /// </summary>
    public GameObject GetGameObject(string GOName)
    {
        if (ModeParent.transform.FindChild(GOName) != null)
            return ModeParent.transform.FindChild(GOName).gameObject;
        return null;
    }
    /// <summary>
    /// Returns the first child whose BJQType's Type, as a string, equals Type exactly and
    /// case-sensitively; children without the component are skipped, and no match gives null.
    /// </summary>
    public GameObject GetGameObjectByBJQType(string Type)
    {
        for (int i = 0; i < ModeParent.transform.childCount; i++)
        {
            BJQType BJQ_Type = ModeParent.transform.GetChild(i).GetComponent<BJQType>();
            if (BJQ_Type != null)
            {
                if (BJQ_Type.Type.ToString() == Type)
                {
                    return ModeParent.transform.GetChild(i).gameObject;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Compares names case-insensitively through ToUpper and sets only the first matching image;
    /// with no match nothing changes.
    /// </summary>
    public void SetBJQTypeImage(Texture2D Texture, string Type)
    {
        for (int i = 0; i < TypeImageList.Length; i++)
        {
            if (TypeImageList[i].name.ToUpper() == Type.ToUpper())
            {
                TypeImageList[i].GetComponent<RawImage>().texture = Texture;
                break;
            }
        }
    }
    void Start()
    {
        //同时加载多个场景
        ModeParent = this.transform.parent;//模板
        // An empty OpenSceneName skips all scene switching and leaves the active scene as it is.
        if (GlobeClass.OpenSceneName != string.Empty)
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(GlobeClass.OpenSceneName));
            Scene Hide = SceneManager.GetSceneByName(GlobeClass.HideScene);
            // The hide scene may not be loaded, so its roots are disabled only when the handle is
            // valid.
            if (Hide.IsValid())
            {
                GameObject[] objs = Hide.GetRootGameObjects();
                foreach (GameObject item in objs)
                {
                    item.SetActive(false);
                }
            }
        }
        // Must follow the ModeParent assignment, because StartMode's GetGameObject searches under
        // ModeParent.
        StartMode();
        Instantiate(Resources.Load("PublicMode"));//公共层场景
        // A Canvas is instantiated on both branches; only this branch wires it to a VR controller,
        // shows its VR button and subscribes ShowVR to the button's click.
        if (IsPanoramic && CameraOrbitController != null && CameraOrbitController.RotationType == CameraRotationType.Inside && GlobeClass.IsEnableVR())
        {
            GameObject VRButton = Instantiate(Resources.Load("VRShowController")) as GameObject;
            VRButton.GetComponent<VRShowController>().UI = Instantiate(Resources.Load("Canvas")) as GameObject;
            VRButton.GetComponent<VRShowController>().MainCamera = CameraOrbitController.gameObject;
            VRButton.GetComponent<VRShowController>().UI.transform.FindChild("UIArea/WindowsUI/VRButton").gameObject.SetActive(true);
            VRButton.GetComponent<VRShowController>().UI.transform.FindChild("UIArea/WindowsUI/VRButton").GetComponent<ButtonClick>().ButtonOnClick += VRButton.GetComponent<VRShowController>().ShowVR;
        }
        else
        {
            Instantiate(Resources.Load("Canvas"));//UI公共层场景
        }
    }

    public delegate void FocusClickEventHandler(Button Btn);
    public event FocusClickEventHandler Focus_Click;  


    public void StartMode()
    {
        if (IsPanoramic)
        {
            //对于全景场景把其他物体的材质改变下为了保证焦点显示的刷新问题而做的改变

            if (LocationObject != null)
            {
                // Every renderer among the siblings of LocationObject's parent gets the
                // transparent unlit shader.
                Transform Parent = LocationObject.transform.parent.parent;
                for (int i = 0; i < Parent.childCount; i++)
                {
                    if (Parent.GetChild(i).GetComponent<MeshRenderer>() != null)
                        Parent.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find("Unlit/Transparent");
                }
                // Destroy is deferred until the end of the frame, so removing "Focus" children
                // inside this index loop does not shift the indices being read.
                for (int i = 0; i < LocationObject.transform.childCount; i++)
                {
                    if (LocationObject.transform.GetChild(i).name.Contains("Focus"))
                        Destroy(LocationObject.transform.GetChild(i).gameObject);
                }
            }
            // Only the first root object named "Top" is changed; the loop stops there.
            GameObject[] objs = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
            foreach (GameObject item in objs)
            {
                if (item.name == "Top")
                {
                    item.GetComponent<MeshRenderer>().material.shader = Shader.Find("Sprites/Default");
                    break;
                }
            }
        }
        //默认阴影参数
        RenderSettings.skybox.shader = Shader.Find("Skybox/Procedural");//当打包后skybox的光影显示不出来，所以加载下
        //设置材质球
        Transform ModeRoot = this.transform.parent;
        for (int i = 0; i < ModeRoot.childCount; i++)
        {
            GameObject obj = ModeRoot.GetChild(i).gameObject;            
            if (obj.layer == LayerMask.NameToLayer("House"))
            {
                obj.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                // A House object counts as having ZhuanFeng data when a sibling named with the
                // "_z" suffix exists, e.g. "Floor" pairs with "Floor_z".
                GameObject zhuanfengPlaneObj = GetGameObject(obj.name + "_z");
                if (zhuanfengPlaneObj != null)
                {
                    // Enables both material flags and copies the companion's main-texture tiling
                    // into the "_ZhuanFeng" slot, so the companion must still exist at this point.
                    HaveZhuanFeng.Add(obj.name, new ZhuanFeng(0, 0));
                    obj.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
                    obj.GetComponent<MeshRenderer>().material.SetFloat("_OpenZFColor", 1);
                    obj.GetComponent<MeshRenderer>().material.SetTextureScale("_ZhuanFeng", zhuanfengPlaneObj.GetComponent<MeshRenderer>().material.GetTextureScale("_MainTex"));
                }
                else if (obj.GetComponent<MeshRenderer>().material.GetFloat("_OpenZF") == 1)
                {
                    HaveZhuanFeng.Add(obj.name, new ZhuanFeng(0, 0));
                }
                // The missing-texture check runs only when no plan is being loaded.
                if (PlanController.LoadPlanName == string.Empty)
                {
                    InspectProduct(obj);//默认的贴图缺失检测
                }

            }
        }
        // A separate pass after the first loop, so every companion's tiling has been copied before
        // "ZhuanFeng" layer objects are destroyed.
        for (int i = 0; i < ModeRoot.childCount; i++)
        {
            GameObject obj = ModeRoot.GetChild(i).gameObject;
            if (obj.layer == LayerMask.NameToLayer("ZhuanFeng"))
            {
                Destroy(obj);
            }
        }

        // Releases the temporary scene holder kept by PeiShiController when one exists.
        if (PeiShiController.SceneTemp != null)
            PeiShiController.SceneTemp.Unload(false);
    }

    /// <summary>
    /// Replaces the main texture only when its name matches no product title. It takes the first
    /// product listed for the open scene whose type string contains the object's BMType name and
    /// has a non-empty PuTieImage.
    /// </summary>
    private void InspectProduct(GameObject GO)
    {
        string MainTextureName = GO.GetComponent<MeshRenderer>().material.mainTexture.name;
        string GOTag = GO.tag;
        BMType GoBMT = GO.GetComponent<BJQType>().Type;
        string ProductName = string.Empty;
        string ProductImage = string.Empty;
        //检测逻辑
        if (!Contains(MainTextureName))
        {
            Dictionary<string, string> Products = GlobeClass.ProductInMode[GlobeClass.OpenSceneName];
            foreach (string item in Products.Keys)
            {
                string Type = Products[item];
                if (Type.Contains(GoBMT.ToString()))
                {
                    if (GlobeClass.Products.ContainsKey(item))
                    {
                        ProductData PP = GlobeClass.Products[item];
                        if (PP.PuTieImage != string.Empty)
                        {
                            ProductName = PP.Title;
                            ProductImage = PP.PuTieImage;
                            break;
                        }
                    }
                }
            }
        }
        // With no matching product, the material is left untouched.
        if (ProductName != string.Empty)
        {
            switch (GoBMT)
            {
                // QX objects stretch the image once over the surface with a scale of (1, 1).
                case BMType.QX:
                    {
                        Texture2D t = ImageTool.LoadTexture2DByPath(ProductImage, TextureFormat.RGB24, true, -0.1f, false);
                        t.name = ProductName;
                        GO.GetComponent<MeshRenderer>().material.mainTexture = t;
                        GO.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, 1);
                    }
                    break;
                default:
                    {
                        Texture2D t = ImageTool.LoadTexture2DByPath(ProductImage, TextureFormat.RGB24, true, -0.1f, false);
                        t.name = ProductName;
                        GO.GetComponent<MeshRenderer>().material.mainTexture = t;
                        // Tiling is 1000 divided by the pixel size, e.g. a 500×250 image gives (2,
                        // 4), and the same scale is applied to "_ZhuanFeng".
                        GO.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1000.0f / t.width, 1000.0f / t.height);
                        GO.GetComponent<MeshRenderer>().material.SetTextureScale("_ZhuanFeng", new Vector2(1000.0f / t.width, 1000.0f / t.height));
                    }
                    break;
            }
            
        }
    }

    /// <summary>
    /// Linear scan over all products that returns true on the first Title equal to the given
    /// string; InspectProduct passes a texture name here.
    /// </summary>
    private bool Contains(string ProductName)
    {
        foreach (string key in GlobeClass.Products.Keys)
        {
            if (GlobeClass.Products[key].Title == ProductName)
            {
                return true;
            } 
        }
        return false;
    }

    /// <summary>
    /// Clears the two RawImage references when the component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        Shadow = null;
        Reflection = null;
    }
}

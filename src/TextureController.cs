/*
 * Picks, moves, rotates and paves room surfaces in a Unity scene from left-mouse input, and keeps
 * a one-step undo and redo record of the latest paving. On press, Update raycasts the "Pinhua"
 * layer first and then the "House" layer; IsMove, IsRotate and PM then decide whether the hit
 * object is rotated, has its texture offset dragged, gets a new texture through SetNewTex, or gets
 * a product prefab spawned on it. Later frames with the button held carry on the drag or the hover
 * highlight, and the release frame clears that drag state. SetSelectTexture must run before
 * paving: it stores the chosen texture and size and, for the "public" product type, rebuilds the
 * convention camera's render target. Each texture change in SetNewTex and SetBeijingqiang is
 * bracketed by RecordModePaving snapshots in ProZhuan and NextZhuan, which UndoModePaving and
 * ReductionModePaving write back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class TextureController : MonoBehaviour
{
    /// <summary>
    /// SetSelectTexture checks for Irregular, and SetNewTex branches on ruleMatrix or Irregular to
    /// choose between the ConventionController and IrregularController textures and scales.
    /// </summary>
    public PavingMethod PavingType;//当前模型的铺贴方式，目前规则矩阵铺贴和异形铺贴，规则矩阵是指常规的矩形瓷砖铺贴。
    /// <summary>
    /// Set by SetSelectTexture. Wall, "yaoxian" and background-wall tags are painted with this
    /// texture directly, while "floor" uses the texture chosen from PavingType.
    /// </summary>
    public Texture2D SelectTexture;
    /// <summary>
    /// Set by SetSelectTexture. The wall, floor and yaoxian tilings in SetNewTex divide a scene UV
    /// size by width or height, so a wider texture gives fewer repeats.
    /// </summary>
    public int width;
    public int height;

    private Ray ray;
    private RaycastHit hit;

    /// <summary>
    /// Assigned in Awake, so other scripts reach the component that woke most recently through this
    /// static.
    /// </summary>
    public static TextureController UserTexture;

    /// <summary>
    /// Copied onto SelectTexture.name, which then becomes part of each paving key. The part before
    /// the first '@' also decides whether irregular paving is allowed.
    /// </summary>
    public string SelectTextureName = string.Empty;
    /// <summary>
    /// "-1" skips the per-scene product check in SetNewTex; any other value is looked up in
    /// GlobeClass.ProductInMode for the open scene.
    /// </summary>
    public string SelectTextureId = string.Empty;

    [System.NonSerialized]
    public bool IsMove;//移动房间
    [System.NonSerialized]
    public bool IsRotate;//旋转整齐房间
    bool FloorRatain;//防止旋转地面时修改贴图
    bool IsFuX;
    bool IsFuY;//仅在异形时生效 表示反向铺贴
    float JiaoDU;//异形时生效 表示旋转角度
    /// <summary>
    /// Mouse movement summed over a non-floor texture drag. Both values go back to zero on mouse
    /// release.
    /// </summary>
    float offsetX;
    float offsetY;
    string TexName;
    /// <summary>
    /// The latest rotated drag delta, added to oldMainTextureOffset to give the material offset.
    /// </summary>
    Vector2 offset;
    public ProductModel PM;//模型类型 方案模块｜产品配置模块 原名：模型是否处于方案状态 True 模型为方案状态 False 模型为产品状态
    /// <summary>
    /// Multiplies the per-frame mouse delta during a non-floor texture drag; a larger value shifts
    /// the texture faster.
    /// </summary>
    public float speed = 2f;//滑动速度
    /// <summary>
    /// Maps an object name to the convention WidthScale/HeightScale last applied to it. Entries are
    /// only added for objects listed in HaveZhuanFeng during ruleMatrix paving, and a repeat paving
    /// overwrites the old entry.
    /// </summary>
    public Hashtable ZFScaleList = new Hashtable();

    /// <summary>
    /// Maps an object name to the key string of its last applied paving. SetNewTex leaves the
    /// object unchanged when the new key equals the stored one, so re-clicking with the same
    /// texture and size adds no undo step.
    /// </summary>
    private Dictionary<string, string> PavingProperties = new Dictionary<string, string>();//地面 墙面铺贴项属性改变监听

    void Awake()
    {
        UserTexture = this;
    }

    /// <summary>
    /// Drops the references to the selected texture and both undo snapshots when the component is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        SelectTexture = null;
        ProZhuan = null;
        NextZhuan = null;
    }

    /// <summary>
    /// Stores the chosen texture and its size. For the "public" product type it also sizes the
    /// convention camera's square render target, refreshes the convention texture and, for
    /// irregular solution paving, hands the texture to IrregularController or rejects it. For other
    /// product types only the size is stored.
    /// </summary>
    public void SetSelectTexture(Texture2D Tex, int w, int h)
    {
        // Update ignores clicks while QuanjingBtn is on, so turning it off lets the next click
        // paint.
        UIController.UIObject.QuanjingBtn.isOn = false;
        // The field is cleared before UnloadUnusedAssets so it no longer holds the previous
        // texture, which can then be unloaded.
        SelectTexture = null;
        Resources.UnloadUnusedAssets();
        SelectTexture = Tex;
        SelectTexture.name = SelectTextureName;
        if (LoadProduct.LoadProductObject.ProductType == "public")
        {
            // The target is only rebuilt when none exists or the requested size changed, so
            // repeated picks at the same size reuse it.
            if (PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture == null ||
                width != w || height != h)
            {
                width = w;
                height = h;
                // The previous render target is released before one of the new size is made.
                if (PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture != null)
                {
                    Destroy(PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture);
                }
                // Screens taller than 768 pixels take the first branch, which applies the
                // convention scales and allows a larger target.
                float ScreenScale = Screen.height / 768f;

                if (ScreenScale > 1)
                {
                    // Example: w 800, h 600, both scales 2 gives Wd 800 and Hd 600. Both then
                    // become 800, which is inside 300..1200, so the target is 800x800.
                    int Wd = Mathf.FloorToInt(width * ConventionController.UserConvention.WidthScale * 0.5f);
                    int Hd = Mathf.FloorToInt(height * ConventionController.UserConvention.HeightScale * 0.5f);

                    // The target is always square, using the larger of the two halves.
                    if (Wd > Hd)
                    {
                        Hd = Wd;
                    }
                    else
                    {
                        Wd = Hd;
                    }

                    // The upper clamp is applied first and the lower clamp second, so every result
                    // falls in 300..1200.
                    if (Wd > 1200)
                    {
                        Wd = 1200; Hd = 1200;
                    }
                    if (Wd < 300)
                    {
                        Wd = 300; Hd = 300;
                    }
                    PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture = new RenderTexture(Wd, Hd, 0, RenderTextureFormat.ARGB32);
                }
                else
                {
                    // Example: w 3000, h 1000 gives 1500 and 500. Both become 1500 and are then
                    // clamped to 800.
                    int Wd = Mathf.FloorToInt(width * 0.5f);
                    int Hd = Mathf.FloorToInt(height * 0.5f);

                    if (Wd > Hd)
                    {
                        Hd = Wd;
                    }
                    else
                    {
                        Wd = Hd;
                    }

                    if (Wd > 800)
                    {
                        Wd = 800; Hd = 800;
                    }
                    if (Wd < 200)
                    {
                        Wd = 200; Hd = 200;
                    }
                    PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture = new RenderTexture(Wd, Hd, 0, RenderTextureFormat.ARGB32);
                }


                // These settings apply to the newly created target only; when the size is
                // unchanged the existing target keeps its own settings.
                PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture.anisoLevel = 16;
                PublicModeClass.UserMode.ConventionCamera.GetComponent<Camera>().targetTexture.filterMode = FilterMode.Trilinear;
            }

            // Runs after the render target is in place, so the convention texture is refreshed
            // against the current camera target.
            ConventionController.UserConvention.setModeTexture();

            if (PavingType == PavingMethod.Irregular)
            {
                if (PM == ProductModel.Solution)
                {

                    // Irregular solution paving rejects textures whose name before '@' equals the
                    // listed literal, and the listed series. In those cases a notice is shown, and
                    // the irregular mode is cancelled unless PinhuaController is changing a
                    // texture.
                    if (SelectTextureName.Split('@')[0] != "组合铺贴" && LoadProduct.LoadProductObject.XilieName != "ZJBDX")
                    {
                        IrregularController.UserIrregular.SetTexture();
                    }
                    else
                    {
                        UguiNoticeBox.Show("该类型产品不可用于当前位置");

                        if (!PinhuaController.UserController.IsChangeTexture)
                            UIController.UIObject.Irregular_Canel();
                    }

                }
            }
        }
        else
        {
            width = w;
            height = h;
        }
    }

    /// <summary>
    /// The three input branches are joined by else-if. Only the press is handled in the first
    /// frame, drag logic starts on the next frame, and the release frame only clears state.
    /// </summary>
    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {
            // Clicks are ignored while Pinhua creation or panorama mode is on, or while the
            // pointer is over UI.
            if (PinhuaController.UserController.CreatPinhua || UIController.UIObject.QuanjingBtn.isOn || IPointerOverUI.Instance.IsPointerOverUIObject())
                return;


            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The Pinhua layer is tested before House with a range of 100, so a Pinhua object in
            // front of a wall or floor takes the click.
            if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Pinhua")))
            {

                if (hit.collider.CompareTag("pinhua"))
                {
                    if (IsRotate)
                    {
                        // Toggles the object's Y rotation between 0 and 90: any Y of 90 or more
                        // goes to 0, and anything lower goes to 90.
                        if (hit.transform.rotation.eulerAngles.y >= 90)
                            hit.collider.transform.rotation = Quaternion.Euler(hit.collider.transform.eulerAngles.x, 0, 0);
                        else
                            hit.collider.transform.rotation = Quaternion.Euler(hit.collider.transform.eulerAngles.x, 90, 0);
                    }
                    if (IsMove)
                    {
                        // Records the object and its start position; held-button frames then add
                        // the hit-point delta to this start.
                        MoveGO = hit.collider.gameObject;
                        MoveGOPosition = MoveGO.transform.position;
                    }
                }
            }
            else if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
            {

                if (PM == ProductModel.Solution)
                {


                    if (IsMove)
                    {

                        MoveGO = hit.collider.gameObject;
                        // The offset at press time is the base that every later drag frame adds
                        // its delta to, so the texture follows the total drag and not the
                        // per-frame drag.
                        oldMainTextureOffset = hit.collider.GetComponent<Renderer>().material.mainTextureOffset;
                        MouseMoveClass.Initialize();

                    }
                    else if (IsRotate)
                    {

                        // Steps _Angle through a four-value cycle 0, 0.7854, 1.571, 2.356 and back
                        // to 0. Each test compares a, not b, so only one step happens per click.
                        // Any stored value outside the cycle becomes 0, because b starts at 0 and
                        // the comparisons are exact.
                        float a = hit.collider.GetComponent<Renderer>().material.GetFloat("_Angle");
                        float b = 0;
                        if (a == 0)
                        {
                            b = 0.7854f;
                        }
                        if (a == 0.7854f)
                        {
                            b = 1.571f;
                        }
                        if (a == 1.571f)
                        {
                            b = 2.356f;
                        }
                        if (a == 2.356f)
                        {
                            b = 0;
                        }
                        hit.collider.GetComponent<Renderer>().material.SetFloat("_Angle", b);
                    }

                    if (!IsMove && !IsRotate)
                    {
                        // A plain click, with neither move nor rotate on, paves the hit surface
                        // according to its tag.
                        SetNewTex(hit.collider.tag, hit.collider.gameObject);
                    }

                }
                else
                {
                    if (PM == ProductModel.Creat)
                    {
                        if (!IsMove)
                        {
                            // Creation is refused for the listed series, or when no texture has
                            // been picked yet.
                            if (LoadProduct.LoadProductObject.XilieName == "ZDYHP" || LoadProduct.LoadProductObject.XilieName == "ZJBDX" || SelectTexture == null)
                            {
                                UguiNoticeBox.Show("该类型产品不可用于当前位置");
                                return;
                            }

                            if (hit.collider.CompareTag("wall") || hit.collider.CompareTag("floor") || hit.collider.CompareTag("bjqh") || hit.collider.CompareTag("bjqv"))
                            {

                                // Spawns a product base on wall, floor and background-wall hits.
                                // Its child "Zhuan" shows the selected texture, its name gets a
                                // running Index, it sits at the hit point and its up axis is
                                // aligned with the surface normal.
                                GameObject CreatGo = Instantiate(Resources.Load("Prefabs/ProductModeBase")) as GameObject;
                                CreatGo.transform.SetParent(ModeStaticClass.ModeClass.transform.parent);
                                CreatGo.transform.FindChild("Zhuan").GetComponent<MeshRenderer>().material.mainTexture = SelectTexture;
                                CreatGo.name = "Product" + Index.ToString();
                                Index++;
                                CreatGo.transform.position = hit.point;
                                CreatGo.transform.up = hit.normal;
                            }
                        }
                    }
                }

            }

        }
        else if (Input.GetMouseButton(0))
        {
            // While a product is dragged, the House surface under the cursor is tinted green and
            // the previous one goes back to white. EndProductDrag later paves whichever object is
            // still stored in MoveGO.
            if (ProductDrag.IsDrag)
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                Debug.DrawRay(ray.origin, ray.direction, Color.red);

                if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
                {
                    if (hit.collider != null)
                    {
                        if (MoveGO != null)
                        {
                            if (hit.collider.gameObject != MoveGO)
                            {
                                MoveGO.GetComponent<MeshRenderer>().material.color = Color.white;
                                MoveGO = hit.collider.gameObject;
                                MoveGO.GetComponent<MeshRenderer>().material.color = Color.green;
                            }
                        }
                        else
                        {
                            MoveGO = hit.collider.gameObject;
                            MoveGO.GetComponent<MeshRenderer>().material.color = Color.green;
                        }

                    }
                    else
                    {
                        if (MoveGO != null)
                        {
                            MoveGO.GetComponent<MeshRenderer>().material.color = Color.white;
                            MoveGO = null;
                        }
                    }
                }
                else
                {
                    if (MoveGO != null)
                    {
                        MoveGO.GetComponent<MeshRenderer>().material.color = Color.white;
                        MoveGO = null;
                    }
                }
            }
            else
            {
                // The same UI and mode guard as on press, so a drag that moves over UI stops
                // updating.
                if (PinhuaController.UserController.CreatPinhua || UIController.UIObject.QuanjingBtn.isOn || IPointerOverUI.Instance.IsPointerOverUIObject())
                    return;


                if (IsMove)
                {
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("House")))
                    {
                        if (MoveGO != null)
                        {
                            // Pinhua objects move by the change in ray hit point since the first
                            // drag frame and keep their own height. Example: first hit (1,0,1),
                            // start position (2,0.5,3), current hit (1.5,0,2) gives a new position
                            // of (2.5, 0.5, 4).
                            if (MoveGO.layer == LayerMask.NameToLayer("Pinhua"))
                            {
                                // Vector3.zero marks "no drag frame yet", so a hit exactly at the
                                // world origin is also treated as the first frame.
                                if (OldMovePosition == Vector3.zero)
                                {
                                    OldMovePosition = hit.point;
                                }
                                else
                                {
                                    Vector3 CurrentRayHitPoint = hit.point;
                                    Vector3 RayPointVector = CurrentRayHitPoint - OldMovePosition;
                                    Vector3 CurrentGameObjectPoint = RayPointVector + MoveGOPosition;


                                    Rect rect = new Rect(0, 0, Screen.width, Screen.height);

                                    // The move is skipped for any frame whose target point would
                                    // project outside the screen rectangle, so the object stays
                                    // visible.
                                    if (rect.Contains(Camera.main.WorldToScreenPoint(CurrentGameObjectPoint)))
                                    {
                                        MoveGO.transform.position = new Vector3(CurrentGameObjectPoint.x, MoveGO.transform.position.y, CurrentGameObjectPoint.z);
                                    }



                                }
                            }
                            else
                            {

                                if (PM == ProductModel.Solution)
                                {
                                    // The surface's paving angle is read so the drag delta can be
                                    // rotated into its texture axes.
                                    float angle = MoveGO.GetComponent<Renderer>().material.GetFloat("_Angle");
                                    if (hit.collider.gameObject.CompareTag("floor"))
                                    {

                                        if (OldMovePosition == Vector3.zero)
                                        {
                                            // Floor drags measure hit points in the parent's local
                                            // space, so the delta follows the floor's own axes.
                                            OldMovePosition = MoveGO.transform.parent.InverseTransformPoint(hit.point);
                                        }
                                        else
                                        {
                                            Vector3 Temp = MoveGO.transform.parent.InverseTransformPoint(hit.point);//全局坐标转换成地面坐标系
                                            Vector3 Cha = Temp - OldMovePosition;
                                            /*
                                             * hit.point-OldMousePosition==offset0-offset1
                                             * offset0=offset1+(hit.point-OldMousePosition)
                                             * offset1=oldMainTextureOffset;
                                             */
                                            offset = new Vector2(Cha.x * Mathf.Cos(angle) - Cha.z * Mathf.Sin(angle), Cha.x * Mathf.Sin(angle) + Cha.z * Mathf.Cos(angle));

                                            MoveGO.GetComponent<Renderer>().material.mainTextureOffset = oldMainTextureOffset + offset;

                                        }
                                    }
                                    else
                                    {
                                        // Other surfaces use summed mouse motion instead of hit
                                        // points. Example: MoveX 10, deltaTime 0.02, speed 2
                                        // lowers offsetX by 0.4.
                                        offsetX -= MouseMoveClass.MoveX() * Time.deltaTime * speed;
                                        offsetY -= MouseMoveClass.MoveY() * Time.deltaTime * speed;
                                        offset = new Vector2(offsetX * Mathf.Cos(angle) - offsetY * Mathf.Sin(angle), offsetX * Mathf.Sin(angle) + offsetY * Mathf.Cos(angle));
                                        MoveGO.GetComponent<Renderer>().material.mainTextureOffset = oldMainTextureOffset + offset;
                                    }



                                    // The joint texture's offset is scaled by the ratio of its
                                    // tiling to the main tiling so the joints stay lined up with
                                    // the tiles. Example: main scale (2,2), joint scale (4,4),
                                    // main offset (0.1,0.3) gives a joint offset of (0.2,0.6).
                                    Vector2 mainTextureScale = MoveGO.GetComponent<Renderer>().material.mainTextureScale;
                                    Vector2 ZhuanScale = MoveGO.GetComponent<Renderer>().material.GetTextureScale("_ZhuanFeng");

                                    float xVlaue = ZhuanScale.x / mainTextureScale.x;
                                    float yValue = ZhuanScale.y / mainTextureScale.y;

                                    Vector2 ZhuanOffset = new Vector2(
        MoveGO.GetComponent<Renderer>().material.mainTextureOffset.x * xVlaue,
        MoveGO.GetComponent<Renderer>().material.mainTextureOffset.y * yValue);

                                    MoveGO.GetComponent<Renderer>().material.SetTextureOffset("_ZhuanFeng", ZhuanOffset);


                                }
                            }
                        }
                    }



                }







            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Resetting the sentinel and the accumulators here lets the next drag start from its
            // own first frame.
            OldMovePosition = Vector3.zero;
            offsetX = 0;
            offsetY = 0;

            if (MoveGO != null)
            {
                MoveGO.GetComponent<MeshRenderer>().material.color = Color.white;
                MoveGO = null;
            }
        }
    }
    /// <summary>
    /// Vector3.zero means no drag frame has run yet. The first held frame stores a hit point here,
    /// and mouse release resets it.
    /// </summary>
    Vector3 OldMovePosition = Vector3.zero;
    /// <summary>
    /// World position of the Pinhua object at press time; each move adds the hit delta to this
    /// value.
    /// </summary>
    Vector3 MoveGOPosition;
    /// <summary>
    /// The object under the current press, drag or hover. It is shared by Update and EndProductDrag
    /// and cleared on release.
    /// </summary>
    GameObject MoveGO;
    /// <summary>
    /// Restores the hovered surface's colour and paves it with its own tag. Nothing happens if the
    /// hover left all surfaces.
    /// </summary>
    public void EndProductDrag()
    {

        if (MoveGO != null)
        {
            MoveGO.GetComponent<MeshRenderer>().material.color = Color.white;
            SetNewTex(MoveGO.tag, MoveGO);
        }
    }

    #region set New Texture
    /// <summary>
    /// Paves _target in two stages. For "public" products it first takes the texture and scales
    /// from the current PavingType, returning early if that texture is missing. It then switches on
    /// the tag to set texture, tiling and joint tiling. Each branch builds a key string and only
    /// applies a change, with before and after undo snapshots, when the key differs from the one
    /// stored for the object.
    /// </summary>
    private void SetNewTex(string _tag, GameObject _target)
    {
        Texture2D tempTex = null;//贴图
        float width_ = 0;//宽
        float height_ = 0;//高
        int width_Pel = 0;
        int hight_Pel = 0;

        string WillBeCompared = string.Empty;//拿来比较改变的属性值
        if (LoadProduct.LoadProductObject.ProductType == "public")
        {
            if (PavingType == PavingMethod.ruleMatrix)
            {
                // The cached convention texture is reused, and one is built only if none exists
                // yet.
                if (ConventionController.UserConvention.ConventionTexture != null)
                {

                    tempTex = ConventionController.UserConvention.ConventionTexture;
                }
                else
                {
                    tempTex = ConventionController.UserConvention.CreatConventionTexture();
                }

                if (tempTex != null)
                {
                    TempScale = new Vector2(ConventionController.UserConvention.WidthScale, ConventionController.UserConvention.HeightScale);
                    width_ = ConventionController.UserConvention.WidthScale;
                    height_ = ConventionController.UserConvention.HeightScale;
                    width_Pel = width;
                    hight_Pel = height;
                    // Objects with joints record the applied scale, switch the joint layer on or
                    // off from ModeNoZhuanFeng, and store the current joint texture and colour
                    // indices in HaveZhuanFeng.
                    if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
                    {
                        if (!ZFScaleList.Contains(_target.name))
                        {
                            ZFScaleList.Add(_target.name, TempScale);
                        }
                        else
                        {
                            ZFScaleList[_target.name] = TempScale;
                        }


                        if (ConventionController.UserConvention.ModeNoZhuanFeng)
                        {
                            _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
                            _target.GetComponent<MeshRenderer>().material.SetColor("_ZFColor", RejectController.Init.ZhuanfengColor[RejectController.Init.ZhuanfengColorIndex]);
                            _target.GetComponent<MeshRenderer>().material.SetTexture("_ZhuanFeng", RejectController.Init.ZhuanfengList[RejectController.Init.ZhuanfengIndex]);
                        }
                        else
                        {
                            _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
                        }
                        ModeStaticClass.ModeClass.HaveZhuanFeng[(_target.name)] = new ZhuanFeng(RejectController.Init.ZhuanfengIndex, RejectController.Init.ZhuanfengColorIndex);
                    }
                }
                else
                {//防止砖块模式出现误操作
                    return;
                }
            }
            else if (PavingType == PavingMethod.Irregular)
            {
                tempTex = IrregularController.UserIrregular.IrregularTexture;
                // The irregular description starts the key, so a changed irregular setup with the
                // same texture still counts as a new paving.
                WillBeCompared = IrregularController.UserIrregular.IrregularCN;

                if (tempTex != null)
                {
                    if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
                    {
                        // Joints are switched off on irregular paving.
                        _target.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
                    }


                    // Irregular paving uses one size factor on both axes, paired with the
                    // irregular pixel size.
                    width_ = IrregularController.UserIrregular.SizeScaleValue;
                    height_ = IrregularController.UserIrregular.SizeScaleValue;
                    width_Pel = IrregularController.UserIrregular.Width;
                    hight_Pel = IrregularController.UserIrregular.Height;
                }
                else
                {

                    return;
                }
            }
        }

        // The key must exist before any branch runs, because the comparisons and RecordModePaving
        // index PavingProperties by name.
        if (!PavingProperties.ContainsKey(_target.name))
            PavingProperties.Add(_target.name, string.Empty);
        // May be null, in which case any texture id other than "-1" is refused for wall and
        // background-wall tags.
        BJQType bjqType =_target .GetComponent<BJQType>();
        switch (_tag)
        {
            case "wood":
            case "wall":
                float scaleValueXWall = 0f;
                float scaleValueYWall = 0f;

                /*当且仅当产品ID等于-1（表示无限制材质）或者材质被包含在lookupdatabase.xml文件中XilieID所有的可使用产品类型中。*/
                
                 
              
                
                
                if (SelectTextureId == "-1" || (SelectTextureId != "-1" && bjqType != null && GlobeClass.ProductInMode[GlobeClass.OpenSceneName][SelectTextureId].Contains(bjqType.Type.ToString())))
                {
                    Texture2D WallMat =null;

                   

                    // Example: Wall_width 3000 and width 600 tile the wall 5 times across.
                    scaleValueXWall = SceneModeUVSize.Wall_width / width;
                    scaleValueYWall = SceneModeUVSize.Wall_height / height;
                    // For ruleMatrix and non-public types the key starts empty, so it is name plus
                    // texture name plus size.
                    WillBeCompared = WillBeCompared + _target.name + SelectTexture.name + width + height;
                    WallMat = SelectTexture;

                    if (WillBeCompared != PavingProperties[_target.name] && WallMat != null)
                    {
                        // Repeat wrapping makes tilings above 1 repeat the texture instead of
                        // stretching its edge pixels.
                        WallMat.wrapMode = TextureWrapMode.Repeat;
                        // The before-snapshot is taken before anything changes; the after-snapshot
                        // comes last, once the key, texture and scales are set.
                        ProZhuan = RecordModePaving(_target, true);
                        PavingProperties[_target.name] = WillBeCompared;
                        _target.GetComponent<Renderer>().material.mainTexture = WallMat;
                        _target.GetComponent<Renderer>().material.mainTextureScale = new Vector2(scaleValueXWall, scaleValueYWall);
                        if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
                        {
                            float Xzf = SceneModeUVSize.Wall_width / width;
                            float Yzf = SceneModeUVSize.Wall_height / height;
                            _target.GetComponent<Renderer>().material.SetTextureScale("_ZhuanFeng", new Vector2(Xzf, Yzf));
                        }
                        NextZhuan = RecordModePaving(_target, true);
                        // A new paving makes undo available and disables redo until an undo
                        // happens.
                        UIController.UIObject.ChexiaoBtn.interactable = true;
                        UIController.UIObject.HuanyuanBtn.interactable = false;
                    }
                }
                else
                {
                    UguiNoticeBox.Show("该类型产品不可用于当前位置");
                }
                break;
            case "floor":
                if (LoadProduct.LoadProductObject.ProductType == "public")
                {
                    //改用像素方法计算缩放倍数（Y）
                    float scaleValueXFloor = SceneModeUVSize.floor_width / (width_ * width_Pel);
                    float scaleValueYFloor = SceneModeUVSize.floor_height / (hight_Pel * height_);
                    // The key includes the convention mode name and the computed scale, so a new
                    // layout or size repaves even with the same texture name.
                    WillBeCompared = WillBeCompared + _target.name + ConventionController.UserConvention.CvMode.name + tempTex.name + (new Vector2(scaleValueXFloor, scaleValueYFloor).ToString());
                    if (WillBeCompared != PavingProperties[_target.name])
                    {
                        ProZhuan = RecordModePaving(_target, true);
                        PavingProperties[_target.name] = WillBeCompared;

                        tempTex.wrapMode = TextureWrapMode.Repeat;
                        _target.GetComponent<Renderer>().material.mainTexture = tempTex;
                        _target.GetComponent<Renderer>().material.mainTextureScale = new Vector2(scaleValueXFloor, scaleValueYFloor);
                        if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
                        {
                            // Joint tiling divides by the selected size alone, not by the scaled
                            // pixel size used for the main tiling.
                            float scaleValueX = SceneModeUVSize.floor_width / width;
                            float scaleValueZ = SceneModeUVSize.floor_height / height;
                            _target.GetComponent<Renderer>().material.SetTextureScale("_ZhuanFeng", new Vector2(scaleValueX, scaleValueZ));
                        }

                        NextZhuan = RecordModePaving(_target, true);
                        UIController.UIObject.ChexiaoBtn.interactable = true;
                        UIController.UIObject.HuanyuanBtn.interactable = false;
                    }
                }
                else
                {
                    UguiNoticeBox.Show("该类型产品不可用于当前位置");
                }
                break;
            case "yaoxian":
                // Only the "yaoxian" product type may pave this tag; every other type shows the
                // refusal notice.
                if (LoadProduct.LoadProductObject.ProductType == "yaoxian")
                {
                    WillBeCompared = WillBeCompared + _target.name + SelectTexture.name + new Vector2(SelectTexture.width, SelectTexture.height).ToString();

                    if (WillBeCompared != PavingProperties[_target.name])
                    {
                        ProZhuan = RecordModePaving(_target, true);
                        PavingProperties[_target.name] = WillBeCompared;
                        // Only the horizontal tiling depends on the texture, from yaoxian_width
                        // over its pixel width; the vertical tiling stays 1.
                        float SaleValueYaoXian = SceneModeUVSize.yaoxian_width / SelectTexture.width;
                        _target.GetComponent<Renderer>().material.mainTexture = GlobeClass.ApplyTextureByTextureOfMips(SelectTexture);
                        // Non-empty texture names get a fixed prefix ending in '@@'.
                        if (_target.GetComponent<Renderer>().material.mainTexture.name != string.Empty)
                            _target.GetComponent<Renderer>().material.mainTexture.name = "腰线@@" + _target.GetComponent<Renderer>().material.mainTexture.name;
                        _target.GetComponent<Renderer>().material.mainTextureScale = new Vector2(SaleValueYaoXian, 1);
                        if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
                        {
                            float scaleValueX = SceneModeUVSize.yaoxian_width / width;
                            _target.GetComponent<Renderer>().material.SetTextureScale("_ZhuanFeng", new Vector2(scaleValueX, 1));
                        }
                        // The object's height follows the texture: a 120-pixel-tall texture gives
                        // a Y scale of 1.2.
                        float yVlaue = SelectTexture.height / 100f;
                        _target.GetComponent<Transform>().localScale = new Vector3(_target.GetComponent<Transform>().localScale.x, yVlaue, _target.GetComponent<Transform>().localScale.z);
                        NextZhuan = RecordModePaving(_target, true);
                        UIController.UIObject.ChexiaoBtn.interactable = true;
                        UIController.UIObject.HuanyuanBtn.interactable = false;
                    }
                }
                else
                {
                    UguiNoticeBox.Show("该类型产品不可用于当前位置");
                }
                break;
            case "bjqh":
            case "bjq":
            case "bjqv":
               
                
                
                if (SelectTextureId == "-1" || (SelectTextureId != "-1" && bjqType != null && GlobeClass.ProductInMode[GlobeClass.OpenSceneName][SelectTextureId].Contains(bjqType.Type.ToString())))
                {
                    if (LoadProduct.LoadProductObject.ProductType == "public")
                    {
                        // Public textures on background walls switch the BJQMode toggle off.
                        LoadProduct.LoadProductObject.BJQMode.interactable = false;

                        float size_x = 0;
                        float size_y = 0;
                        // The width comes from bounds x when it exceeds 1 and otherwise from z, so
                        // walls running along either axis are measured.
                        if (_target.GetComponent<MeshRenderer>().bounds.size.x > 1)
                        {
                            size_x = _target.GetComponent<MeshRenderer>().bounds.size.x * 1000;
                            size_y = _target.GetComponent<MeshRenderer>().bounds.size.y * 1000;
                        }
                        else
                        {
                            size_x = _target.GetComponent<MeshRenderer>().bounds.size.z * 1000;
                            size_y = _target.GetComponent<MeshRenderer>().bounds.size.y * 1000;
                        }
                        // Example: bounds 2.4 by 2.8 give sizes 2400 and 2800; a 600x700 texture
                        // then tiles 4 by 4.
                        float Xuv = size_x / SelectTexture.width;
                        float Yuv = size_y / SelectTexture.height;
                        SelectTexture.wrapMode = TextureWrapMode.Repeat;
                        WillBeCompared = WillBeCompared + _target.name + SelectTexture.name + SelectTexture.width + SelectTexture.height;
                        if (WillBeCompared != PavingProperties[_target.name])
                        {
                            ProZhuan = RecordModePaving(_target, true);
                            LoadProduct.LoadProductObject.SetBJQModeUI(false, false);
                            PavingProperties[_target.name] = WillBeCompared;

                            _target.GetComponent<Renderer>().material.mainTexture = SelectTexture;
                            _target.GetComponent<Renderer>().material.mainTextureScale = new Vector2(Xuv, Yuv);

                            if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
                            {
                                float scaleValueX = size_x / SelectTexture.width;
                                float scaleValueZ = size_y / SelectTexture.height;
                                _target.GetComponent<Renderer>().material.SetTextureScale("_ZhuanFeng", new Vector2(scaleValueX, scaleValueZ));
                            }

                            NextZhuan = RecordModePaving(_target, true);
                            UIController.UIObject.ChexiaoBtn.interactable = true;
                            UIController.UIObject.HuanyuanBtn.interactable = false;
                        }
                    }
                    else if (LoadProduct.LoadProductObject.ProductType.Contains("bjq"))
                    {
                        // Background-wall products are stretched once across the surface, their
                        // joints are switched off, and the BJQMode toggle stays usable.
                        LoadProduct.LoadProductObject.BJQMode.interactable = true;
                        WillBeCompared = WillBeCompared + _target.name + SelectTexture.name + SelectTexture.width + SelectTexture.height;

                        if (WillBeCompared != PavingProperties[_target.name])
                        {
                            ProZhuan = RecordModePaving(_target, true);
                            LoadProduct.LoadProductObject.SetBJQModeUI(false, true);
                            PavingProperties[_target.name] = WillBeCompared;
                            _target.GetComponent<Renderer>().material.mainTexture = SelectTexture;
                            _target.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, 1);
                            if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
                            {
                                _target.GetComponent<Renderer>().material.SetFloat("_OpenZF", 0);
                            }

                            NextZhuan = RecordModePaving(_target, true);
                            UIController.UIObject.ChexiaoBtn.interactable = true;
                            UIController.UIObject.HuanyuanBtn.interactable = false;
                        }
                    }
                }
                else
                {
                    UguiNoticeBox.Show("该类型产品不可用于当前位置");
                }
                break;
            default:
                break;
        }
        
        // Textures replaced above can now be unloaded.
        Resources.UnloadUnusedAssets();
    }
    #endregion set New Texture

    /// <summary>
    /// Puts a texture on a background wall once, with joints off. The before-snapshot stores the
    /// inverse of the BJQMode toggle, so undo sets the toggle to the opposite of its value at call
    /// time. RecordModePaving reads PavingProperties[_target.name], so the name must already have a
    /// key. The key is not updated here.
    /// </summary>
    public void SetBeijingqiang(GameObject _target, Texture2D texture)
    {
        ProZhuan = RecordModePaving(_target, true, true);

        _target.GetComponent<Renderer>().material.mainTexture = texture;
        _target.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, 1);
        if (ModeStaticClass.ModeClass.HaveZhuanFeng.Contains(_target.name))
        {
            _target.GetComponent<Renderer>().material.SetFloat("_OpenZF", 0);
        }
        NextZhuan = RecordModePaving(_target, true);
        UIController.UIObject.ChexiaoBtn.interactable = true;
        UIController.UIObject.HuanyuanBtn.interactable = false;
        Resources.UnloadUnusedAssets();
    }

    #region Undo

    /// <summary>
    /// 记录铺贴项操作 依次记录前一次操作的铺贴效果和当前操作的铺贴效果 IsTexture：true则同时记录贴图、缩放和铺贴属性
    /// </summary>
    public ModePaving RecordModePaving(GameObject mode, bool IsTexture,bool IsReverseTouGuang=false)
    {
         
        
        ModePaving record = new ModePaving();
        record.ModeName = mode.name;
        if (IsTexture)
        {
            record.ModeLocalScale = mode.transform.localScale;
            record.ModeTexture = mode.GetComponent<MeshRenderer>().material.mainTexture;
            record.PavingPropertie = PavingProperties[mode.name];
        }
        if (IsReverseTouGuang)
        {
            record.IsTouGuang = !LoadProduct.LoadProductObject.BJQMode.isOn;
        }
        else
        {
            record.IsTouGuang = LoadProduct.LoadProductObject.BJQMode.isOn;
        }
        record.TouGuangInteractable = LoadProduct.LoadProductObject.BJQMode.interactable;
        record.Meshenable = mode.GetComponent<MeshRenderer>().enabled;
        record.Tiling = mode.GetComponent<MeshRenderer>().material.mainTextureScale;
        record.Offset = mode.GetComponent<MeshRenderer>().material.mainTextureOffset;
        record.ZFTiling = mode.GetComponent<MeshRenderer>().material.GetTextureScale("_ZhuanFeng");
        record.ZFOffset = mode.GetComponent<MeshRenderer>().material.GetTextureOffset("_ZhuanFeng");
        return record;
    }

    /// <summary>
    /// 撤销铺贴操作
    /// </summary>
    public void UndoModePaving()
    {
        if (ProZhuan != null)
        {
            ModePaving lastRecord = (ModePaving)ProZhuan;
            GameObject Target = ModeStaticClass.ModeClass.transform.parent.Find(lastRecord.ModeName).gameObject;
            Target.GetComponent<MeshRenderer>().material.mainTexture = lastRecord.ModeTexture;
            Target.GetComponent<MeshRenderer>().enabled = lastRecord.Meshenable;
            Target.GetComponent<MeshRenderer>().material.mainTextureScale = lastRecord.Tiling;
            Target.GetComponent<MeshRenderer>().material.mainTextureOffset = lastRecord.Offset;
            Target.GetComponent<MeshRenderer>().material.SetTextureScale("_ZhuanFeng", lastRecord.ZFTiling);
            Target.GetComponent<MeshRenderer>().material.SetTextureOffset("_ZhuanFeng", lastRecord.ZFOffset);
            LoadProduct.LoadProductObject.SetBJQModeUI(lastRecord.IsTouGuang, lastRecord.TouGuangInteractable);
            Target.transform.localScale = lastRecord.ModeLocalScale;
            PavingProperties[lastRecord.ModeName] = lastRecord.PavingPropertie;
        }
    }

    /// <summary>
    /// 还原铺贴操作
    /// </summary>
    public void ReductionModePaving()
    {
       
        if (ProZhuan != null)
        {
            ModePaving nextRecord = (ModePaving)NextZhuan;
            GameObject Target = ModeStaticClass.ModeClass.transform.parent.Find(nextRecord.ModeName).gameObject;
            Target.GetComponent<MeshRenderer>().material.mainTexture = nextRecord.ModeTexture;
            Target.GetComponent<MeshRenderer>().enabled = nextRecord.Meshenable;
            Target.GetComponent<MeshRenderer>().material.mainTextureScale = nextRecord.Tiling;
            Target.GetComponent<MeshRenderer>().material.mainTextureOffset = nextRecord.Offset;
            Target.GetComponent<MeshRenderer>().material.SetTextureScale("_ZhuanFeng", nextRecord.ZFTiling);
            Target.GetComponent<MeshRenderer>().material.SetTextureOffset("_ZhuanFeng", nextRecord.ZFOffset);
            Target.transform.localScale = nextRecord.ModeLocalScale;
            LoadProduct.LoadProductObject.SetBJQModeUI(nextRecord.IsTouGuang, nextRecord.TouGuangInteractable);
            PavingProperties[nextRecord.ModeName] = nextRecord.PavingPropertie;
        }
    }
    #endregion Undo

    /// <summary>
    /// The convention scale stored into ZFScaleList during ruleMatrix paving.
    /// </summary>
    private Vector2 TempScale;
    /// <summary>
    /// Holds a ModePaving taken before the latest paving; each new paving replaces it, so the
    /// history is one step deep.
    /// </summary>
    public object ProZhuan;
    /// <summary>
    /// Holds a ModePaving taken right after the latest paving, which ReductionModePaving restores.
    /// </summary>
    public object NextZhuan;

    [System.NonSerialized]
    public int Index = 0;//自创吾垂的Mode编号

    private static Dictionary<string, int> jv;


    /// <summary>
    /// Material offset captured on press; drag frames add the rotated delta to it instead of adding
    /// to the current offset.
    /// </summary>
    private Vector2 oldMainTextureOffset;
}

/*
 * Reads QR codes from the device camera, decoding on a background thread, and acts on the decoded
 * text. StartScanQR calls GlobeClass.SetProductMenuAndContent and starts Launch, which plays a
 * WebCamTexture and, on its first updated frame, records the frame size, sets ScanQRState and
 * starts the DecodeQR thread. While ScanQRState is set, Update copies the camera pixels into
 * Picturecolor for the thread, shows the camera image turned by its rotation angle, and starts
 * ScanQRComplete once CameraResultText is filled. The main thread and the decoder share
 * Picturecolor, W, H, ScanQRState and CameraResultText. ScanQRComplete stops the scan, then loads
 * a product texture for a link containing GlobeClass.NetworkUrl, opens any other http or https
 * link, or reports an unknown code.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ZXing;
using System;
using System.Threading;

public class ScanQRcode : MonoBehaviour
{
    [System.NonSerialized]
    public string CameraResultText=string.Empty;

    [System.NonSerialized]
    public string InputResultText=string.Empty;

    string inputTemp = string.Empty;
    //摄像头资源
    WebCamTexture CameraTexture;
    //获取摄像头图片线程
    Thread qrThread;
    public RawImage DisplayPicture;

    //摄像获取资源
    Color32[] Picturecolor;
    //图片信息
    sbyte[] picData;

    int W;
    int H;

    [System.NonSerialized]
    public Quaternion baseRotation;

    int x = 0;
    int y = 0;
    //图片比例
    int z = 0;
    //识别资源
    BarcodeReader QR;

    [System.NonSerialized]
    public bool ScanQRState;

    /// <summary>
    /// Each instance that wakes replaces the stored one.
    /// </summary>
    static public ScanQRcode UserQR;

   public RectTransform Line;
    //动画效果
    public float LineSpeed;
    public float LineMoveHeight;

    [System.NonSerialized]
    public bool StartInput;

    bool IsWrite;
    float FrameTime;

    void Awake()
    {
        UserQR = this;
    }
    // Use this for initialization
    void Start()
    {

        baseRotation = DisplayPicture.GetComponent<RectTransform>().rotation;
        Line.gameObject.SetActive(false);
    }
    //关闭界面释放图片占用内存
    void OnDestroy()
    {
        // A scan still running ends its decoder thread and stops the camera.
        ScanQRState = false;
        if (CameraTexture != null)
        {
            CameraTexture.Stop();
        }
        DisplayPicture.texture = null;
    }
    //扫描开始
    bool Stop;
    public void StartScanQR()
    {
        if (DisplayPicture != null)
        {
            GlobeClass.SetProductMenuAndContent();
            StartCoroutine(Launch());
        }
    }
    IEnumerator Launch()
    {
        Stop = false;
        WebCamDevice[] devices = WebCamTexture.devices;
        if (devices.Length > 0)
        {
            // The camera texture is reused between launches unless StopScanQR has set it to null;
            // 600x600 at 30 fps is only a request, and the real size is read from width and height
            // later.
            if (CameraTexture == null)
            {
                CameraTexture= new WebCamTexture(600, 600);
                CameraTexture.requestedFPS = 30;
            }
            CameraTexture.Play();

            // A vertically mirrored feed is flipped back by scaling the image by -1 in Y.
            float videoScaleInY = CameraTexture.videoVerticallyMirrored ? -1f : 1f;
            DisplayPicture.GetComponent<RectTransform>().localScale = new Vector3(1f, videoScaleInY, 1f);
            while (true)
            {
                if (Stop)
                {
                    yield break;
                }
                // Waiting for an updated frame makes W and H the real frame size, and the
                // !ScanQRState test lets only one decoder thread start per scan.
                if (CameraTexture.didUpdateThisFrame && !ScanQRState)
                {
                    W = CameraTexture.width;
                    H = CameraTexture.height;
                    ScanQRState = true;
                    Line.gameObject.SetActive(true);
                    qrThread = new Thread(DecodeQR);
                    qrThread.Start();
                    // Breaking ends the coroutine, so from here on only ScanQRState controls the
                    // scan.
                    break;
                }
                yield return null;
            }
        }
    }
    //自动扫描识别方法
    void DecodeQR()
    {
        // Until Update has stored a frame in Picturecolor, the loop repeats without decoding.
        while (ScanQRState)
        {
            if (Picturecolor != null)
            {
                try
                {
                    // The reader is created on the decoder thread the first time and reused, with
                    // auto-rotation and the slower, more thorough search both turned off.
                    if (QR == null)
                    {
                        QR = new BarcodeReader();
                        QR.AutoRotate = false;
                        QR.Options.TryHarder = false;
                    }
                    // Decode returns null when no code is found. Reading Text then throws, the
                    // catch swallows it, and the loop tries again with the latest frame. A result
                    // read after StopScanQR ended the scan is dropped.
                    string result = QR.Decode(Picturecolor, W, H).Text;
                    if (!ScanQRState)
                    {
                        break;
                    }
                    CameraResultText = result;
                    // A non-empty result ends the thread; Update notices it on the main thread.
                    if (!string.IsNullOrEmpty(CameraResultText))
                    {
                        break;
                    }
                }
                catch { }
            }
        }
    }
    //更新摄像头
    void Update()
    {
        if (ScanQRState || StartInput)
        {
            // The line moves down LineSpeed units per second and jumps back to 0 once below
            // LineMoveHeight: with LineSpeed 200 and LineMoveHeight -400 it drops about 3.3 units
            // per frame at 60 fps and wraps after about 2 seconds.
            Line.anchoredPosition = new Vector2(0, Line.anchoredPosition.y - (Time.deltaTime * LineSpeed));
            if (Line.anchoredPosition.y < LineMoveHeight)
            {
                Line.anchoredPosition = new Vector2(0, 0);
            }
        }
        else
        {
            Line.anchoredPosition = new Vector2(0, 0);
        }

        if (ScanQRState)
        {
            // Each frame hands the thread a fresh pixel array, which it decodes with the W and H
            // recorded at launch.
            Picturecolor = CameraTexture.GetPixels32();
            DisplayPicture.texture = CameraTexture;
            DisplayPicture.GetComponent<RectTransform>().rotation = baseRotation * Quaternion.AngleAxis(CameraTexture.videoRotationAngle, Vector3.forward);
            if (!string.IsNullOrEmpty(CameraResultText))
            {
                // ScanQRComplete calls StopScanQR before its first yield, so CameraResultText and
                // ScanQRState are cleared within this call and the coroutine starts only once per
                // result.
                StartCoroutine(ScanQRComplete(CameraResultText));
            }
        }
    }
    //结束扫描
    public void StopScanQR(bool SetUI=true)
    {
        // Set unconditionally so that a Launch still waiting for its first frame exits even when
        // no scan has started. A camera that is still there was started by such a Launch and is
        // stopped as well.
        Stop = true;
        // When no scan or input is active and no camera remains, the call changes nothing else.
        if (ScanQRState||StartInput||CameraTexture!=null)
        {
            StartInput = false;
            ScanQRState = false;
            CameraResultText = string.Empty;
            InputResultText = string.Empty;
            if (CameraTexture!=null)
            {
                CameraTexture.Stop();
            }
            // Dropping the texture makes the next Launch create a new camera texture.
            CameraTexture = null;
            DisplayPicture.texture = null;
            Line.gameObject.SetActive(false);
            Picturecolor = null;
            if (SetUI)
            {
                UIController.UIObject.QRCanel();
            }
            Resources.UnloadUnusedAssets();
        }
    }
    //摄像头识别到结果时自动跳转到指定的窗口
    IEnumerator ScanQRComplete(string text)
    {
        Debug.Log(text);
        // The scan is stopped first; the decoded text lives on in the parameter, since StopScanQR
        // clears CameraResultText.
        StopScanQR(true);
        yield return null;
        // A link without an "id" parameter ends the coroutine with no message.
        if (text.Contains(GlobeClass.NetworkUrl))
        {
            //解析地址
            string product_id = GlobeClass.GetUrlParameter(text, "id");
            string product_name=string.Empty;
            if(product_id!=string.Empty)
            {
                //获取对应的图片
                string ImagePath=string.Empty;
                    //如果有缓存则直接读取缓存
                    if (GlobeClass.Products.ContainsKey(product_id.Trim()))
                    {
                        // A cached product is looked up by its trimmed id and supplies a file URL
                        // to its PuTieImage and its title; the untrimmed id is still what goes to
                        // SelectTextureId.
                        ProductData data = GlobeClass.Products[product_id.Trim()];
                        ImagePath = "file://" + data.PuTieImage;
                        product_name = data.Title;
                    }
                    //否则就下载
                    if(ImagePath==string.Empty)
                    {
                        UguiWaitingBox.Show("下载中...");
                        // Without a cached entry, the server's reply text to this request is taken
                        // as the image path, and the product name stays empty.
                        using (WWW LoadTexture = new WWW(text+"&type=peizhuanbao"))
                        {
                            yield return LoadTexture;
                            if (string.IsNullOrEmpty(LoadTexture.error))
                            {
                                ImagePath = LoadTexture.text;
                            }
                            else
                            {
                                UguiWaitingBox.Close();
                                UguiMessageBox.Show("提示", "下载文件失败，文件可能不存在");
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        UguiWaitingBox.Show("加载中...");
                    }
                //如果得到的图片位置不为空则加载图片
                if (ImagePath!=string.Empty)
                {
                    using (WWW LoadTexture = new WWW(ImagePath))
                    {
                        yield return LoadTexture;
                        // The waiting box opened on either path is closed once the image request
                        // finishes.
                        UguiWaitingBox.Close();
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {

                            int w, h;
                                 w = LoadTexture.texture.width;
                                 h = LoadTexture.texture.height;
                                TextureController.UserTexture.SelectTextureName = product_name;
                                TextureController.UserTexture.SelectTextureId = product_id;
                                // The name and id are set before the texture, which is passed with
                                // the downloaded image's width and height.
                                TextureController.UserTexture.SetSelectTexture(GlobeClass.ApplyTextureByTexture(LoadTexture.texture),w,h);
                                // Irregular paving in the solution model opens the irregular
                                // panel only for "public" products. Other product types in that
                                // case get no message.
                                if(TextureController.UserTexture.PavingType==PavingMethod.Irregular&&TextureController.UserTexture.PM == ProductModel.Solution )
                                {
                                    if (LoadProduct.LoadProductObject.ProductType == "public")
                                    {
                                        UIController.UIObject.Irregular_Show();
                                    }
                                }
                                else
                                {
                                    UguiMessageBox.Show("提示", "产品加载完毕，您可以直接点击铺贴位置进行铺贴！");
                                }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "产品加载失败");
                        }
                    }
                }
                else
                {
                    UguiWaitingBox.Close();
                    UguiMessageBox.Show("提示", "找不到对应产品 ");
                }
            }
        }
        else
        {
            Uri link;
            if (Uri.TryCreate(text.Trim(), UriKind.Absolute, out link) && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
            {
                Application.OpenURL(link.AbsoluteUri);
            }
            else
            {
                UguiMessageBox.Show("提示", "无法识别的二维码");
            }
        }
    }
}

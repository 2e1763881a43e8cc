/*
 * Swaps the normal view for a VR view and back. ShowVR creates the VRCanvas and VRCamera prefabs,
 * starts the VR camera at the main camera's position, and hides the main camera and UI. CloseVR
 * restores them and destroys both prefabs. While the VR view is up, each click shows the close
 * button, which hides itself again after two seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VRShowController : MonoBehaviour
{

    public GameObject MainCamera;

    private GameObject VRCamera;

    public GameObject UI;

    private GameObject VRUI;
    
    private GameObject CloseVRBtn;

    private float UIShowTime;

    /// <summary>
    /// 显示VR场景
    /// </summary>
    /// <param name="Btn"></param>
    public void ShowVR(UnityEngine.UI.Button Btn)
    {
        //预制VR显示场景
        //VR场景显示用于显示VR场景内容，包括Canvas  VR眼睛Camera  以及关闭按钮 
        VRUI = Instantiate(Resources.Load("VRCanvas")) as GameObject;
        VRUI.transform.localScale = new Vector3(1, 1, 1);
        // The close button is found by its path inside the canvas prefab, and its ButtonClick
        // event is wired to CloseVR.
        CloseVRBtn = VRUI.transform.FindChild("UIWindow/CloseVRBtn").gameObject;
        CloseVRBtn.GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(CloseVR);

        //VRCamera为VR场景的摄图环绕显示
        VRCamera = Instantiate(Resources.Load("VRCamera")) as GameObject;
        VRCamera.transform.localScale = new Vector3(1, 1, 1);
        //默认VRCamera开启的时候位置和当前Camera位置相同
        VRCamera.transform.position = MainCamera.transform.position;

        //如果VR场景开启了则关闭主菜单和主菜单UI
        MainCamera.SetActive(false);
        UI.SetActive(false);
        VRCamera.SetActive(true);
        VRUI.SetActive(true);
    }

    /// <summary>
    /// 关闭VR场景
    /// </summary>
    /// <param name="Btn"></param>
    public void CloseVR(UnityEngine.UI.Button Btn)
    {
        // Once destroyed, VRUI compares equal to null under Unity's equality, so Update goes back
        // to returning early.
        MainCamera.SetActive(true);
        UI.SetActive(true);
        Destroy(VRCamera);
        Destroy(VRUI);
    }

    void Update()
    {
        // Nothing runs before the first ShowVR, because CloseVRBtn is also unset until then.
        if (VRUI == null)
        {
            return;
        }
        //检测鼠标点击界面 显示退出UI   UI时间
        if (VRUI.activeSelf&& Input.GetMouseButtonDown(0))
        {
            CloseVRBtn.SetActive(true);
            // Each click resets the timer. Example: clicks at 0 s and 1.5 s keep the button
            // visible until just after 3.5 s.
            UIShowTime = 0;
        }
        if(CloseVRBtn.activeSelf)
        {
            UIShowTime += Time.deltaTime;
            if(UIShowTime > 2)
            {
                CloseVRBtn.SetActive(false);
            }
        }
    }

}

/*
 * Runs the in-scene menu. On Awake it creates the floating ball; the first instance also registers
 * itself as Init, sets the avatar from the user's sex, and turns on the toggle named by
 * OpenSceneName. Selecting a menu toggle replaces the shown content with a prefab loaded from
 * Resources under "Scene/" and sets PeiShiController.SceneType to match. Logging out asks for
 * confirmation, unloads data and returns to Login.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{

    public Sprite[] IconList; //0=男  1=女  2=未知

    public UnityEngine.UI.Image IconImage;

    public static MainMenuController Init;

    /// <summary>
    /// Written by MainController.LoadScene before this scene loads, and read in Awake here.
    /// </summary>
    public static string OpenSceneName;

    public GameObject ShowScene;

    public Transform UIWindow;
    
    public Canvas UICanvas;

    public RectTransform MenuList;

    public CameraRotation Camera_Rotation;

    void Awake()
    {
        FloatingController.CreatFloatingBall();
        // Only the first instance does the setup; once Init is set, later instances skip the
        // avatar and toggle selection.
        if (Init == null)
        {
            Init = this;
            SetIcon(UserDataHelper.Sex); //根据登录显示用户头像
            if (!string.IsNullOrEmpty(OpenSceneName))
            {
                for(int i = 0;i < MenuList.childCount;i++)
                {
                    // Matches children by object name; when none matches, no toggle is turned on.
                    if(MenuList.GetChild(i).name == OpenSceneName)
                    {
                        MenuList.GetChild(i).GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 菜单的导航按钮事件   显示场景
    /// </summary>
    /// <param name="Tog"></param>
    public void Menu_Click(UnityEngine.UI.Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The selected toggle is locked so a second click can't turn it off; it is unlocked
            // when it later goes off.
            Tog.interactable = false;
            // "Free" loads the shared PeiShi prefab with SceneType "1"; any other name loads
            // "Scene/<name>" with SceneType "0". Example: the toggle Product loads
            // "Scene/Product".
            if(Tog.name == "Free")
            {
                PeiShiController.SceneType = "1";
                // The previous content is destroyed first, so each switch leaves one shown scene
                // under UIWindow.
                Destroy(ShowScene);
                ShowScene = Instantiate(Resources.Load("Scene/PeiShi")) as GameObject;
                // Named after the toggle, so the Free content is named Free even though it comes
                // from the PeiShi prefab.
                ShowScene.name = Tog.name;
                //加载简易场景
                ShowScene.transform.SetParent(UIWindow, false);
            }
            else
            {
                PeiShiController.SceneType = "0";
                Destroy(ShowScene);
                ShowScene = Instantiate(Resources.Load("Scene/"+Tog.name)) as GameObject;
                ShowScene.name = Tog.name;
                //加载简易场景
                ShowScene.transform.SetParent(UIWindow, false);
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void ExitApplication()
    {
        UguiMessageBox.Show("提示", "当前账号:" + UserDataHelper.User_Name + "\n您确定要退出该账号吗?", UguiMessageButtonStyle.OkAndCanel,
        (UguiMessageButton Ubtn) => {
            // Only Ok logs out; cancelling leaves the session as it is.
            if (Ubtn == UguiMessageButton.Ok)
            {
                //退出
                GlobeClass.UnLoadData();
                SceneManager.LoadScene("Login");
            }
        });
    }

    /// <summary>
    /// 意见反馈
    /// </summary>
    public void FeedBack_Click()
    {
        FeedbackController.Show();
    }


    public void SetIcon(string Sex)
    {
        // Any other value, null included, shows IconList[2], so the array needs at least three
        // sprites.
        switch (Sex)
        {
            case "男":
                IconImage.sprite = IconList[0];
                break;
            case "女":
                IconImage.sprite = IconList[1];
                break;
            default:
                IconImage.sprite = IconList[2];
                break;
        }
    }

}

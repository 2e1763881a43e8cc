/*
 * Drives the main menu. Awake hides the floating control and makes sure the ApplicationController
 * exists. Each button name either opens a scene section or shows a local HTML page under the brand
 * path in a web view after the menu fades out. Messages sent from the page can close the view,
 * open a section or open an external address. Every section opens through the PeiShi scene: the
 * wanted section travels in MainMenuController.OpenSceneName.
 */
using UnityEngine;
using System;
using System.IO;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour
{

    public Camera MainCamera;

    public GameObject MainUI;

    [NonSerialized]
    private GameObject WebViewObject;

    private bool IsStart = true;

    void Awake()
    {
        FloatingController.Hide();
        ApplicationController.CreatApplicationController();
    }

    public void Button_Click(UnityEngine.UI.Button Btn)
    {
        // Actions are chosen by the clicked button's object name; names not listed are ignored.
        switch (Btn.name)
        {
            case "PeiShi":
                LoadScene("PeiShi");
                break;
            case "Product":
                LoadScene("Product");
                break;
            case "Manage":
                LoadScene("Manage");
                break;
            case "About":
                ShowHtml(GlobeClass.GetBrand_FilePath() + "/index.html?name=ap_about");
                break;
            case "Honor":
                ShowHtml(GlobeClass.GetBrand_FilePath() + "/index.html?name=ap_honor");
                break;
            case "Case":
                ShowHtml(GlobeClass.GetBrand_FilePath() + "/index.html?name=ap_case");
                break;
            case "Panoramic":
                ShowHtml(GlobeClass.GetBrand_FilePath() + "/index.html?name=ap_panoramic");
                break;
            case "Video":
                ShowHtml(GlobeClass.GetBrand_FilePath() + "/index.html?name=ap_video");
                break;
            default:
                break;
        }
    }

    public void ShowHtml(string FilePath)
    {
        // Only the part before '?' is checked, because the query is not part of the file name.
        // Example: ".../index.html?name=ap_about" checks ".../index.html".
        if (File.Exists(FilePath.Split('?')[0]))
        {
            MainUI.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(delegate
            {
                MainUI.SetActive(false);
                // The web view opens only after the fade completes, and its object is kept so
                // CloseWebview can close it.
                WebViewObject = WebViewController.LoadNetUrl(FilePath, new UniWebViewEdgeInsets(0, 0, 0, 0), "加载中...", OnReceivedMessage, null, OnWebViewShouldClose);//加载内部网络地址
            });
        }
        else
        {
            // When the file is missing the menu stays visible and only a message box appears.
            UguiMessageBox.Show("提示", "缺少文件");
        }
    }

    public void LoadScene(string SceneName)
    {
        MainMenuController.OpenSceneName = SceneName;
        // Every target loads the PeiShi scene. Example: LoadScene("Product") loads PeiShi, and its
        // MainMenuController.Awake turns on the toggle named Product.
        SceneManager.LoadScene("PeiShi");
    }


    public void CloseWebview()
    {
        // Closing before any page was opened skips the web view, but the menu is still restored
        // and faded back in.
        if (WebViewObject != null)
        {
            WebViewController.Close(WebViewObject);
        }
        MainUI.SetActive(true);
        MainUI.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
    }


    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (string.Equals(message.path, "LoadScene"))
        {
            // The page names its target in the SceneName argument; "Close" dismisses the view
            // instead of loading anything.
            switch (message.args["SceneName"])
            {
                case "Close":
                    CloseWebview();
                    break;
                case "PeiShi":
                    LoadScene("PeiShi");
                    break;
                case "Product":
                    LoadScene("Product");
                    break;
                case "Manage":
                    LoadScene("Manage");
                    break;
                default:
                    break;
            }
        }
        else if(string.Equals(message.path, "OpenUrl"))
        {
            string Url = message.args["SceneName"];
            if(Url != string.Empty)
            {
                Application.OpenURL("http://" + Url);
            }
        }
    }

    //判断页面是否关闭的回调
    private bool OnWebViewShouldClose(UniWebView webView)
    {
        // Answers false for every web view that asks.
        return false;
    }



}

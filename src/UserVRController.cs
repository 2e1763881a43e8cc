/*
 * Closes the panoramic VR view that UserVRPage.ShowVR_Click builds, undoing what that method hid
 * and created.
 */
using UnityEngine;

public class UserVRController : MonoBehaviour {
    /// <summary>
    /// ShowVR_Click sets this to the instantiated skybox so that CloseVR can destroy it.
    /// </summary>
    public GameObject Sky;
    public GameObject Panoramic;
    public GameObject VRButton;
    void Start() {
        VRButton.SetActive(GlobeClass.IsEnableVR());
    }
    public void CloseVR() {
        Destroy(Sky);
        MainMenuController.Init.UICanvas.worldCamera.gameObject.SetActive(true);
        MainMenuController.Init.UICanvas.gameObject.SetActive(true);
        Resources.UnloadUnusedAssets();
        FloatingController.Show();
        Destroy(Panoramic);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 针对加载动态字
/// </summary>
public class LoadTextAnim : MonoBehaviour {
    /// <summary>
    /// 频率
    /// </summary>
    private float shotIndex = 0;
	void Start () {
        GetComponent<Text>().text = FileDownloaded.Init.Message;
	}
    void Update() {
        shotIndex += Time.deltaTime;
        if (shotIndex > 0 && shotIndex < 0.5f) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message;
        } else if (shotIndex >= 0.5 && shotIndex < 1) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message + ".";
        } else if (shotIndex >= 1 && shotIndex < 1.5) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message + "..";
        } else if (shotIndex >= 1.5 && shotIndex < 2) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message + "...";
        } else if (shotIndex >= 2) {
            shotIndex = 0;
        }
    }
}

/*
 * Shows FileDownloaded.Init.Message in this object's Text and appends zero to three dots, cycling
 * every two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 针对加载动态字
/// </summary>
public class LoadTextAnim : MonoBehaviour {
    /// <summary>
    /// 频率
    /// </summary>
    private float elapsedTime = 0;
	void Start () {
        GetComponent<Text>().text = FileDownloaded.Init.Message;
	}
    void Update() {
        elapsedTime += Time.deltaTime;
        // Each half-second band of the timer adds one more dot to the shared message.
        if (elapsedTime > 0 && elapsedTime < 0.5f) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message;
        } else if (elapsedTime >= 0.5 && elapsedTime < 1) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message + ".";
        } else if (elapsedTime >= 1 && elapsedTime < 1.5) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message + "..";
        } else if (elapsedTime >= 1.5 && elapsedTime < 2) {
            this.GetComponent<Text>().text = FileDownloaded.Init.Message + "...";
        } else if (elapsedTime >= 2) {
            // The frame that resets the timer writes no text, so the three-dot text stays one more
            // frame.
            elapsedTime = 0;
        }
    }
}

/*
 * Renders a texture and title through a camera prefab into its target RenderTexture, copies that
 * render into a new Texture2D, passes it to the caller's callback and destroys the camera object.
 * Creat either instantiates the prefab, whose Start begins the capture, or reuses the live Init
 * instance and restarts the capture on it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 创建图片界面
/// </summary>
public class CreateImageView : MonoBehaviour {
	public RawImage ShowImage;
	public Text Title;

	static public CreateImageView Init;
	private RenderTexture RTexture;
	private UnityAction<Texture2D> CallBack;

	/// <summary>
	/// 创建输出图片摄像机对象
	/// </summary>
	/// <param name="_Texture">图片对象</param>
	/// <param name="_callback">回调函数</param>
	static public void Creat( Texture2D _Texture,string _title,UnityAction<Texture2D> _callback) {
		if (_callback != null) {
			if (Init == null) {
				GameObject Obj = Instantiate(Resources.Load("CreateImageCamera")) as GameObject;
				Obj.GetComponent<CreateImageView> ().ShowImage.texture = _Texture;
				Obj.GetComponent<CreateImageView> ().Title.text = _title;
				Obj.GetComponent<CreateImageView> ().CallBack = _callback;
			} else {
				Init.Title.text = _title;
				Init.ShowImage.texture = _Texture;
				Init.CallBack = _callback;
				Init.StartCoroutine ("IGetRTexture");
			}
		}
	}

	void Awake() {
		if ( Init == null) {
			Init = this;
			RTexture= GetComponent<Camera>().targetTexture;
		}
	}

	void Start () {
		StartCoroutine ("IGetRTexture");
	}

	IEnumerator IGetRTexture() {
		// Waiting two frame ends lets the camera render the newly assigned texture and title
		// before the pixels are read.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		RenderTexture.active = RTexture;
		Texture2D tex = null;
		int h = RTexture.height;
		int w = RTexture.width;
		tex = new Texture2D(w, h, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
		RenderTexture.active = null;
		tex.filterMode = FilterMode.Point;
		tex.Apply ();
		this.CallBack.Invoke (tex);
		Object.Destroy(Init.gameObject);
	}
}

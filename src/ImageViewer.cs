/*
 * Wraps an ImagePicker component in temporary GameObjects named "ImageView" to save images and to
 * fetch a gallery or camera image as a Texture2D. For fetching, a static entry point adds an
 * ImageViewer, stores the callback on it, then starts the picker. The picker's string result, a
 * file path, starts a coroutine that loads the file with WWW, sets bilinear filtering and passes
 * the texture to the callback. Each save and each load coroutine ends by destroying its temporary
 * GameObject. Camera fetches also try to delete the received file from the picker's external
 * directory.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using System;
using System.IO;
using ElicitIce;
using UnityEngine.Events;

public class ImageViewer : MonoBehaviour
{
    public ImagePickerData data;

    private ImagePicker ImagePickerObject;

    UnityAction<Texture2D> CallBack;

    /// <summary>
    /// 图片保存
    /// </summary>
    public static bool SaveImage(byte[] Bytes, string ImageName)
    {
        //新建一个GameObject，挂载一些必要脚本
        GameObject Game = new GameObject();
        Game.name = "ImageView";

        ImagePicker ImageSave = Game.AddComponent<ImagePicker>();

        // On success the notice shows the picker's save path; either branch destroys the temporary
        // object before returning the result.
        if (ImageSave.SaveImage(Bytes, ImageName))
        {
            UguiNoticeBox.Show("图片已经保存在'" + ImageSave.GetSavePath() + "'路径下");
            //销毁GameObject
            Destroy(Game);
            return true;
        }
        else
        {
            Destroy(Game);
            return false;
        }
        

    }



    /// <summary>
    /// 图片保存
    /// </summary>
    /// <param name="ImagePath">Image path.</param>
    /// <param name="ImageName">Image name.</param>
    public static void SaveImage(string ImagePath, string ImageName)
    {
        GameObject Game = new GameObject();
        Game.name = "ImageView";

        ImagePicker ImageSave = Game.AddComponent<ImagePicker>();

        // Unlike the byte overload, this one reports failure in a message box and returns nothing
        // to the caller.
        if (ImageSave.SaveImage(ImagePath, ImageName))
        {
            UguiNoticeBox.Show("保存成功");
        }
        else
        {
            UguiMessageBox.Show("提示", "保存失败，请重试");
        }
        Destroy(Game);
    }

    /// <summary>
    /// 选择照片
    /// </summary>
    public static void GetImageForPhoto(UnityAction<Texture2D> _CallBack,GameObject GO)
    {
        GameObject Game = new GameObject();
        Game.AddComponent<ImageViewer>();
        Game.name = "ImageView";
        // CallBack must be set before GetImage runs, because the load coroutine reads it after the
        // picker returns.
        Game.GetComponent<ImageViewer>().CallBack = _CallBack;
        Game.GetComponent<ImageViewer>().GetImage();

    }


    private void GetImage()
    {
        ImagePicker Picker = gameObject.AddComponent<ImagePicker>();

        // Here showCamera and useDefault are false, unlike the camera path; bestFit with a 2048 by
        // 2048 limit applies to both.
        data = new ImagePickerData();

        data.loadImage = null;

        data.fileName = null;

        data.bestFit = true;

        data.showCamera = false;

        data.useDefault = false;

        data.maxHeight = 2048;

        data.maxWidth = 2048;

        // The picker gets this gameObject, and its result is loaded by a coroutine on this
        // component, so the object must stay alive until the picker calls back.
        Picker.StartImagePicker(data, gameObject, (string result) =>
        {

            StartCoroutine(LoadImage(result));

        });
    }

    IEnumerator LoadImage(string result)
    {
        if (!string.IsNullOrEmpty(result))
        {
            WWW loadtexture = new WWW("file://" + result);

            yield return loadtexture;

            // Each read of texture decodes a new one, so it is read once.
            Texture2D texture = string.IsNullOrEmpty(loadtexture.error) ? loadtexture.texture : null;
            loadtexture.Dispose();

            // If loading failed the texture stays null, so the callback is skipped and no message
            // is shown.
            if (texture != null)
            {
                texture.filterMode = FilterMode.Bilinear;

                if (CallBack != null)
                {

                    CallBack.Invoke(texture);
                }
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "获取图片失败");
        }

        // Destroying the GameObject also removes the ImagePicker and this viewer, ending the
        // one-shot request.
        Destroy(gameObject);
    }

    /// <summary>
    /// 拍摄照片
    /// </summary>
    public static void GetImageForCamera(UnityAction<Texture2D> _CallBack)
    {
        GameObject Game = new GameObject();
        Game.AddComponent<ImageViewer>();
        Game.name = "ImageView";
        Game.GetComponent<ImageViewer>().CallBack = _CallBack;
        Game.GetComponent<ImageViewer>().GetCameraImage();
    }


    private void GetCameraImage()
    {
        // Unlike GetImage, the picker is kept in a field because LoadCameraImage later needs its
        // external directory.
        ImagePickerObject = gameObject.AddComponent<ImagePicker>();

        data = new ImagePickerData();

        data.loadImage = null;

        data.fileName = null;

        data.bestFit = true;

        data.showCamera = true;

        data.useDefault = true;

        data.maxHeight = 2048;

        data.maxWidth = 2048;

        // removeReceived is set only on this camera path.
        data.removeReceived = true;

        ImagePickerObject.StartImagePicker(data, gameObject, (string result) =>
        {

            StartCoroutine(LoadCameraImage(result));

        });
    }

    IEnumerator LoadCameraImage(string result)
    {
        if (!string.IsNullOrEmpty(result))
        {
            WWW loadtexture = new WWW("file://" + result);

            yield return loadtexture;

            Texture2D texture = string.IsNullOrEmpty(loadtexture.error) ? loadtexture.texture : null;
            loadtexture.Dispose();

            if (texture != null)
            {
                texture.filterMode = FilterMode.Bilinear;

                if (CallBack != null)
                {

                    CallBack.Invoke(texture);
                }

                //删除拍照临时文件图片
                try
                {

                    // Takes the text after the last '/', so "/a/b/photo.jpg" gives "photo.jpg",
                    // and looks for that name inside the picker's external directory.
                    string FileName = result.Split('/')[result.Split('/').Length - 1];
                    string path = ImagePickerObject.GetExternalDir() + "/" + FileName;

                    // Any exception from building the path or deleting is swallowed, so the
                    // texture already handed to the callback is unaffected.
                    File.Delete(path);
                }
                catch
                { }
            }

        }
        else
        {
            UguiMessageBox.Show("提示", "获取图片失败");
        }



        Destroy(gameObject);
    }
}

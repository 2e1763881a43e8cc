// Stand-in for ElicitIce's ImagePicker (Android gallery/camera plug-in): the photo library is the folder named by IMAGEPICKER_DIR (default <cwd>/data/photos).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ElicitIce
{
    public delegate void ImageResultFunc(string pathToImg);

    public class ImagePickerData
    {
        public Texture2D loadImage;
        public string fileName;
        public bool bestFit;
        public bool showCamera;
        public bool useDefault;
        public bool removeReceived;
        public int maxWidth;
        public int maxHeight;
    }

    public class ImagePicker : MonoBehaviour
    {
        static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png" };

        /// <summary>Saves image bytes (JPG or PNG) into the photo library; true on success.</summary>
        public bool SaveImage(byte[] data, string imageName)
        {
            try
            {
                if (data == null || data.Length == 0) return false;
                bool png = data.Length > 4 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
                File.WriteAllBytes(LibraryFile(imageName, png ? ".png" : ".jpg"), data);
                return true;
            }
            catch (Exception e)
            {
                Debug.Log("ImagePicker.SaveImage: " + e.Message);
                return false;
            }
        }

        /// <summary>Copies an image file into the photo library; true on success.</summary>
        public bool SaveImage(string filePath, string imageName)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return false;
                string ext = Path.GetExtension(filePath);
                File.Copy(filePath, LibraryFile(imageName, string.IsNullOrEmpty(ext) ? ".jpg" : ext), true);
                return true;
            }
            catch (Exception e)
            {
                Debug.Log("ImagePicker.SaveImage: " + e.Message);
                return false;
            }
        }

        /// <summary>The photo library folder.</summary>
        public string GetSavePath()
        {
            string dir = Environment.GetEnvironmentVariable("IMAGEPICKER_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data/photos");
            dir = Path.GetFullPath(dir).Replace('\\', '/').TrimEnd('/');
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The folder of the camera's temporary files.</summary>
        public string GetExternalDir()
        {
            string dir = Application.temporaryCachePath + "/ImagePicker";
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Hands back (at once, through function) the newest image of the photo library; with showCamera,
        /// a copy of it in GetExternalDir() stands for the photo taken. Empty string when the library has no image.
        /// </summary>
        public void StartImagePicker(ImagePickerData data, GameObject callbackHandler, ImageResultFunc function)
        {
            string result = string.Empty;
            try
            {
                FileInfo newest = new DirectoryInfo(GetSavePath()).GetFiles()
                    .Where(f => ImageExtensions.Contains(f.Extension.ToLowerInvariant()))
                    .OrderByDescending(f => f.LastWriteTimeUtc).ThenBy(f => f.Name, StringComparer.Ordinal)
                    .FirstOrDefault();
                if (newest != null)
                {
                    result = newest.FullName.Replace('\\', '/');
                    if (data != null && data.showCamera)
                    {
                        string photo = GetExternalDir() + "/photo_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + newest.Extension;
                        File.Copy(newest.FullName, photo, true);
                        result = photo;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("ImagePicker.StartImagePicker: " + e.Message);
                result = string.Empty;
            }
            if (function != null) function(result);
        }

        string LibraryFile(string imageName, string defaultExtension)
        {
            string name = Path.GetFileName(string.IsNullOrEmpty(imageName) ? "image" : imageName);
            if (!ImageExtensions.Contains(Path.GetExtension(name).ToLowerInvariant())) name += defaultExtension;
            return GetSavePath() + "/" + name;
        }
    }
}

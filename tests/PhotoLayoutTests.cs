/*
 * Tests for picking, saving and rendering images, and for a few layout components. Every test
 * resets EngineHost first. It then seeds state: either the photo folder named by IMAGEPICKER_DIR,
 * or a layout view loaded from XML next to this source file. It calls the code under test,
 * advances frames with Step or RunUntil, and then asserts on the objects found by path. The Photos
 * helper rewrites the folder so that file write times run oldest to newest in argument order,
 * which is what the newest-photo test relies on. The xUnit collection attribute keeps these tests
 * from running in parallel with other classes in the same collection.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs: photos and images, layout helpers — the photo library (ImagePicker stand-in),
// the titled image of CreateImageView, and the layout helpers on a small view (tests/Views).
[Collection("app")]
public class PhotoLayoutTests
{
    /// <summary>
    /// The environment variable is read on every access, and the folder is created if absent.
    /// Directory.CreateDirectory does nothing when the folder exists and throws when the variable
    /// is unset.
    /// </summary>
    static string Library
    {
        get
        {
            string dir = Environment.GetEnvironmentVariable("IMAGEPICKER_DIR");
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    // An empty photo library, then the given images (name, width), the first ones older.
    static void Photos(params object[] images)
    {
        // Clearing the folder first means a test sees exactly the images it passes, and an empty
        // call leaves an empty library.
        foreach (string f in Directory.GetFiles(Library)) File.Delete(f);
        // Arguments come as flat pairs of name and width. An odd count makes images[i + 1] run
        // past the end and throw.
        for (int i = 0; i < images.Length; i += 2)
        {
            string path = Path.Combine(Library, (string)images[i]);
            // Height is fixed at 20, so width is the only value tests use to tell the images
            // apart.
            File.WriteAllBytes(path, Png((int)images[i + 1], 20));
            // The offset is i minus the argument count, in minutes. With four arguments, the first
            // image gets minus 4 minutes and the second minus 2, so later arguments are newer and
            // all times are in the past.
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(i - images.Length));
        }
    }

    /// <summary>
    /// Only the dimensions matter to the tests, so the pixels are left at default colours before
    /// encoding.
    /// </summary>
    static byte[] Png(int w, int h)
    {
        var t = new Texture2D(w, h);
        t.SetPixels(new Color[w * h]);
        t.Apply();
        return t.EncodeToPNG();
    }

    /// <summary>
    /// Returns null when no object exists at the path, so asserts can check for absence. The object
    /// found must carry a Text component.
    /// </summary>
    static string Shown(string path)
    {
        GameObject go = EngineHost.Find(path);
        return go == null ? null : go.GetComponent<Text>().text;
    }

    [Fact]
    public void PhotoPickedIsTheNewestImageOfTheLibrary()
    {
        EngineHost.Reset();
        Photos("old.png", 30, "new.png", 64);
        Texture2D got = null;
        ImageViewer.GetImageForPhoto(t => got = t, null);
        Assert.True(EngineHost.RunUntil(() => got != null, 5));
        // Width 64 belongs to new.png and width 30 to old.png, so this shows the most recently
        // written file was picked.
        Assert.Equal(64, got.width);
        EngineHost.Step();
        Assert.Null(EngineHost.Find("ImageView"));
        // Picking neither adds nor removes library files.
        Assert.Equal(2, Directory.GetFiles(Library).Length);
    }

    [Fact]
    public void PhotoTakenWithTheCameraLeavesNoTemporaryFile()
    {
        EngineHost.Reset();
        Photos("a.png", 48);
        Texture2D got = null;
        ImageViewer.GetImageForCamera(t => got = t);
        Assert.True(EngineHost.RunUntil(() => got != null, 5));
        Assert.Equal(48, got.width);
        EngineHost.Step();
        Assert.Null(EngineHost.Find("ImageView"));
        // The camera path must leave the ImagePicker folder under the temporary cache empty.
        Assert.Empty(Directory.GetFiles(Application.temporaryCachePath + "/ImagePicker"));
        Assert.Single(Directory.GetFiles(Library));
    }

    [Fact]
    public void EmptyLibraryGivesTheFailureNoticeAndNoImage()
    {
        EngineHost.Reset();
        Photos();
        bool called = false;
        ImageViewer.GetImageForPhoto(t => called = true, null);
        // One frame is enough for the failure message box to appear.
        EngineHost.Step();
        Assert.Equal("获取图片失败", Shown("UguiMessageBox/Message"));
        // Pressing OK dismisses the first box, so the camera call's box is checked afresh.
        EngineHost.Find("UguiMessageBox/OK").GetComponent<Button>().onClick.Invoke();
        ImageViewer.GetImageForCamera(t => called = true);
        EngineHost.Step();
        Assert.Equal("获取图片失败", Shown("UguiMessageBox/Message"));
        // Neither callback ran on either path.
        Assert.False(called);
        Assert.Null(EngineHost.Find("ImageView"));
    }

    [Fact]
    public void ImagesSavedIntoTheLibraryWithTheirNotices()
    {
        EngineHost.Reset();
        Photos("a.png", 10);
        // The saved file is named after the second argument with a .png extension.
        Assert.True(ImageViewer.SaveImage(Png(8, 8), "share1"));
        Assert.True(File.Exists(Path.Combine(Library, "share1.png")));
        // Backslashes and a trailing slash are normalised so the library path compares equal on
        // any platform.
        Assert.Contains(Library.Replace('\\', '/').TrimEnd('/'), Shown("UguiNoticeBox/Text"));
        ImageViewer.SaveImage(Path.Combine(Library, "a.png"), "copy1");
        Assert.True(File.Exists(Path.Combine(Library, "copy1.png")));
        // The notice for the copy overload is checked only after a frame.
        EngineHost.Step();
        Assert.Equal("保存成功", Shown("UguiNoticeBox/Text"));
        Assert.Null(EngineHost.Find("ImageView"));
    }

    [Fact]
    public void FailedSavesAreReported()
    {
        EngineHost.Reset();
        Photos();
        // Empty bytes return false and raise no notice box.
        Assert.False(ImageViewer.SaveImage(new byte[0], "none"));
        Assert.Null(EngineHost.Find("UguiNoticeBox"));
        ImageViewer.SaveImage(Path.Combine(Library, "missing.png"), "copy2");
        // A missing source file gives the retry message box instead of a notice, and nothing is
        // written.
        Assert.Equal("保存失败，请重试", Shown("UguiMessageBox/Message"));
        Assert.Empty(Directory.GetFiles(Library));
    }

    [Fact]
    public void TitledImageIsReadFromTheCameraTargetThenTheCameraIsGone()
    {
        EngineHost.Reset();
        var image = new Texture2D(16, 16);
        // The same texture goes through two rounds, so each call must create its own camera object
        // and tear it down.
        for (int round = 0; round < 2; round++)
        {
            Texture2D got = null;
            CreateImageView.Creat(image, "A6001 " + round, t => got = t);
            CreateImageView view = EngineHost.Find("CreateImageCamera(Clone)").GetComponent<CreateImageView>();
            Assert.Same(image, view.ShowImage.texture);
            Assert.Equal("A6001 " + round, view.Title.text);
            Assert.True(EngineHost.RunUntil(() => got != null, 5));
            RenderTexture target = view.GetComponent<Camera>().targetTexture;
            // The texture handed back has the size of the camera's render target.
            Assert.Equal(new[] { target.width, target.height }, new[] { got.width, got.height });
            EngineHost.Step();
            // The camera object is gone one frame after the callback, so the next round finds a
            // fresh clone.
            Assert.Null(EngineHost.Find("CreateImageCamera(Clone)"));
        }
    }

    [Fact]
    public void TitledImageWithoutCallbackMakesNoCamera()
    {
        EngineHost.Reset();
        // With a null callback, no camera object remains after a frame.
        CreateImageView.Creat(new Texture2D(4, 4), "x", null);
        EngineHost.Step();
        Assert.Null(EngineHost.Find("CreateImageCamera(Clone)"));
    }

    /// <summary>
    /// CallerFilePath supplies this source file's path at compile time, so the XML is found beside
    /// it whatever the working directory. The Step lets layout run before any size is read.
    /// </summary>
    static GameObject LoadLayoutView([CallerFilePath] string me = "")
    {
        EngineHost.Reset();
        GameObject root = EngineHost.LoadView(Path.Combine(Path.GetDirectoryName(me), "Views", "LayoutHelpers.xml"));
        EngineHost.Step();
        return root;
    }

    [Fact]
    public void GridStripAndTabFitTheirContent()
    {
        LoadLayoutView();
        RectTransform strip = EngineHost.Find("LayoutHelpers/Strip").GetComponent<RectTransform>();
        Assert.Equal(new Vector2(200, 100), strip.sizeDelta);
        EngineHost.Find("LayoutHelpers/Strip/Cell3").SetActive(true);
        EngineHost.Step();
        // Activating a third cell widens the strip from 200 to 300, which is 100 per active cell
        // in this view.
        Assert.Equal(new Vector2(300, 100), strip.sizeDelta);
        // "关于我们": four full-width characters of size 20, plus the padding of 30
        Assert.Equal(110f, EngineHost.Find("LayoutHelpers/Tab").GetComponent<LayoutElement>().preferredWidth);
    }

    [Fact]
    public void GridTallerThanDesignedKeepsItsHeight()
    {
        LoadLayoutView();
        RectTransform column = EngineHost.Find("LayoutHelpers/Column").GetComponent<RectTransform>();
        EngineHost.Step();
        Assert.Equal(new Vector2(100, 200), column.sizeDelta);
        EngineHost.Find("LayoutHelpers/Column/Cell2").SetActive(false);
        EngineHost.Step();
        // Deactivating Cell2 takes 50 off the column's height, not a full 100.
        Assert.Equal(new Vector2(100, 150), column.sizeDelta);
    }

    [Fact]
    public void NavigationBackgroundFollowsItsPlace()
    {
        LoadLayoutView();
        NavigationBase nav = EngineHost.Find("LayoutHelpers/Nav").GetComponent<NavigationBase>();
        Image background = nav.GetComponent<Image>();
        // Each SetType call swaps the Image sprite for the field matching that place.
        nav.SetType(NavigationBase.NavigationType.Left);
        Assert.Same(nav.Left, background.sprite);
        nav.SetType(NavigationBase.NavigationType.Middle);
        Assert.Same(nav.Middle, background.sprite);
        nav.SetType(NavigationBase.NavigationType.Right);
        Assert.Same(nav.Right, background.sprite);
    }

    /// <summary>
    /// Values come as triples per item: x position, alpha, then scale, each compared to three
    /// decimals. The item count drives the loop, so missing values throw.
    /// </summary>
    static void AssertPlaces(UI_Control_ScrollFlow_Item[] items, params float[] xAlphaScale)
    {
        for (int i = 0; i < items.Length; i++)
        {
            Assert.Equal(xAlphaScale[i * 3], items[i].rect.localPosition.x, 3);
            Assert.Equal(xAlphaScale[i * 3 + 1], items[i].img.color.a, 3);
            Assert.Equal(xAlphaScale[i * 3 + 2], items[i].rect.localScale.x, 3);
        }
    }

    [Fact]
    public void ScrollFlowOfThreeItemsLaidOutAndDragged()
    {
        LoadLayoutView();
        UI_Control_ScrollFlow_Item[] items = EngineHost.Find("LayoutHelpers/Flow").GetComponentsInChildren<UI_Control_ScrollFlow_Item>();
        Assert.Equal(3, items.Length);
        // The centre item sits at 0 with full alpha and scale. Each neighbour one place (200) away
        // drops to alpha 0.5 and scale 0.8.
        AssertPlaces(items, -200, 0.5f, 0.8f, 0, 1, 1, 200, 0.5f, 0.8f);
        // A drag of one place to the right, as a drag handler hands it to every item.
        foreach (UI_Control_ScrollFlow_Item item in items) item.Drag(1f);
        // Drag(1f) moves every item 200 to the right. At 400, two places out, alpha reaches 0 and
        // scale 0.6.
        AssertPlaces(items, 0, 1, 1, 200, 0.5f, 0.8f, 400, 0, 0.6f);
        foreach (UI_Control_ScrollFlow_Item item in items) item.Drag(-1.5f);
        // Drag(-1.5f) moves each item by minus 300, so 0 goes to -300, 200 to -100 and 400 to 100.
        // Half a place from centre gives alpha 0.75 and scale 0.9, and one and a half places gives
        // 0.25 and 0.7, the same straight-line fall as above.
        AssertPlaces(items, -300, 0.25f, 0.7f, -100, 0.75f, 0.9f, 100, 0.75f, 0.9f);
    }
}

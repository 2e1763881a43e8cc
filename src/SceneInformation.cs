/// <summary>
/// 场景模板列表中的一项（scenelist 的一行），由 PeiShiController 创建，ScenePage 显示。
/// </summary>
public class SceneInformation
{
    public string Id;
    public string SceneNumber;
    public string SceneImage;
    public string ScenePath;
    /// <summary>
    /// scene_istour："1" 表示有 720 全景
    /// </summary>
    public string Is720;
    /// <summary>
    /// scene_text：尺寸文本 "WxH"
    /// </summary>
    public string SceneText;

    public SceneInformation(string id, string sceneNumber, string sceneImage, string scenePath, string is720, string sceneArea, string sceneText)
    {
        Id = id;
        SceneNumber = sceneNumber;
        SceneImage = sceneImage;
        ScenePath = scenePath;
        Is720 = is720;
        SceneText = sceneText;
    }
}

/// <summary>
/// 场景模型贴图 UV 对应的实际尺寸（毫米）。贴图按 1 像素 = 1 毫米，平铺次数 = 尺寸 ÷ 贴图像素，
/// 例如墙面 3000 毫米、600 像素的砖平铺 5 次。
/// </summary>
public static class SceneModeUVSize
{
    /// <summary>
    /// 可选的 UV 尺寸（毫米），下标即 ModeStaticClass.SceneUVSizeIndex（模板场景中设置）
    /// </summary>
    private static readonly float[] Sizes = { 1000f, 2000f, 3000f, 4000f, 5000f, 6000f, 8000f, 10000f };

    public static float Wall_width = 1000f;
    public static float Wall_height = 1000f;
    public static float floor_width = 1000f;
    public static float floor_height = 1000f;
    public static float yaoxian_width = 1000f;

    /// <summary>
    /// 选择当前场景的 UV 尺寸
    /// </summary>
    public static void SetSceneSize(int index)
    {
        float size = Sizes[index];
        Wall_width = size;
        Wall_height = size;
        floor_width = size;
        floor_height = size;
        yaoxian_width = size;
    }
}

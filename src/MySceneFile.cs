/// <summary>
/// 解包后的场景文件（PressData.ByteToStruct）：版本号与 AssetBundle 数据。
/// </summary>
public struct MySceneFile
{
    /// <summary>
    /// 场景版本，与 scenelist.scene_version 比较
    /// </summary>
    public string Version;
    /// <summary>
    /// AssetBundle 字节，交给 AssetBundle.LoadFromMemory
    /// </summary>
    public byte[] AbByte;
}

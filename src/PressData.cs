/*
 * Splits a scene file into its version string and the AssetBundle bytes that follow it.
 */
using System;
using System.Text;

/// <summary>
/// 场景文件 &lt;scene_number&gt;.unity3d 的打包格式：
/// 4 字节小端 int（版本字符串的 UTF-8 字节长度），版本字符串，其后全部为 AssetBundle 字节。
/// </summary>
public static class PressData
{
    /// <summary>
    /// 解包场景文件，得到版本号与 AssetBundle 数据。格式不符时抛出 ArgumentException。
    /// </summary>
    public static MySceneFile ByteToStruct(byte[] bytes)
    {
        if (bytes == null || bytes.Length < 4)
        {
            throw new ArgumentException("场景文件格式错误");
        }
        // Little-endian decoding: bytes 05 00 00 00 give length 5, so the version is bytes 4–8 and
        // the bundle starts at byte 9.
        int length = bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24);
        // A negative length, from a high top byte, or a length past the data is rejected before
        // anything is read.
        if (length < 0 || length > bytes.Length - 4)
        {
            throw new ArgumentException("场景文件格式错误");
        }
        MySceneFile file = new MySceneFile();
        file.Version = Encoding.UTF8.GetString(bytes, 4, length);
        file.AbByte = new byte[bytes.Length - 4 - length];
        Buffer.BlockCopy(bytes, 4 + length, file.AbByte, 0, file.AbByte.Length);
        return file;
    }
}

using UnityEngine;

/// <summary>
/// 全景模板的环绕相机
/// </summary>
public class CameraOrbit : MonoBehaviour
{
    /// <summary>
    /// This class only carries the rotation setting and has no behaviour of its own.
    /// </summary>
    public CameraRotationType RotationType;//旋转方式，只有Inside的全景提供VR按钮
}

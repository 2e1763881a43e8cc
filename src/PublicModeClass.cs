/*
 * Keeps the most recently awakened instance in the static UserMode so other code can reach the
 * conventional-tiling camera.
 */
using UnityEngine;

/// <summary>
/// 公共层（Resources "PublicMode"）
/// </summary>
public class PublicModeClass : MonoBehaviour
{
    public static PublicModeClass UserMode;

    public GameObject ConventionCamera;//渲染常规铺贴图案的相机，targetTexture由TextureController设置

    void Awake()
    {
        UserMode = this;
    }
}

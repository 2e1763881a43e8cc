/// <summary>
/// 全景相机的旋转方式
/// </summary>
public enum CameraRotationType
{
    Inside,//相机在房间中心向外看（可进入VR）
    Outside//相机在房间外围绕旋转
}

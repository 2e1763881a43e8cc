/*
 * Plain data with no behaviour: one record holds a model's name, paving property, scale, texture,
 * three flags and two sets of tiling and offset values.
 */
using UnityEngine;

/// <summary>
/// 一步撤销/还原的铺贴记录（TextureController.RecordModePaving）。
/// </summary>
public class ModePaving
{
    public string ModeName;
    public string PavingPropertie;
    public Vector3 ModeLocalScale;
    public Texture ModeTexture;
    public bool IsTouGuang;
    public bool TouGuangInteractable;
    public bool Meshenable;
    public Vector2 Tiling;
    public Vector2 Offset;
    public Vector2 ZFTiling;
    public Vector2 ZFOffset;
}

/*
 * Asset mapping integer keys to sprites. Odin serializes the dictionary so the inspector can edit
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "StoIntSpr", menuName = "Scriptable Object/IntSprite", order = 1000)]
public class StoIntSpr : SerializedScriptableObject
{
    public Dictionary<int, Sprite> datas = new Dictionary<int, Sprite>();
}

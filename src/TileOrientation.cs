/*
 * The prefabs one brush paints for one auto-tile orientation index; PaintTile picks among the
 * variations at random.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileOrientation
{
    public int brushOrientationIndex;
    public List<GameObject> brushVariationList = new List<GameObject>();
}

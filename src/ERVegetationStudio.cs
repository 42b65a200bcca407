/*
 * Provides static EasyRoads3D vegetation hooks that have no effect. VegetationStudio reports
 * false, and the mask-line and heightmap methods return at once.
 */
using UnityEngine;
using EasyRoads3Dv3;

public class ERVegetationStudio : ScriptableObject {


    public static bool VegetationStudio()
    {
        return false;
    }

    /// <summary>
    /// Every argument is ignored, including the game object and all five perimeter values.
    /// </summary>
    public static void CreateVegetationMaskLine(GameObject go, float grassPerimeter, float plantPerimeter, float treePerimeter, float objectPerimeter, float largeObjectPerimeter)
    {
        return;
    }

    /// <summary>
    /// vsData and the perimeters are accepted but never read.
    /// </summary>
    public static void UpdateVegetationMaskLine(GameObject go, ERVSData[] vsData, float grassPerimeter, float plantPerimeter, float treePerimeter, float objectPerimeter, float largeObjectPerimeter)
    {
        return;
    }

    public static void UpdateHeightmap(Bounds bounds)
    {
        return;
    }

}

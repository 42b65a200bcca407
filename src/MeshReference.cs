/*
 * Cycles the MeshFilter on this object through a list of meshes, keeping the last awakened
 * instance in a static field; SpawnOrIncrement advances that instance, or instantiates the
 * "MeshReference" resource if none exists yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshReference : MonoBehaviour
{
    public static MeshReference Instance;
    public List<Mesh> references = new List<Mesh>();

    public int meshSlot = -1;

    public void Awake()
    {
        Instance = this;
    }

    public void IncrementMesh()
    {
        // Starting from -1, the first call shows index 0, and stepping past the last index wraps
        // back to 0.
        meshSlot++;
        if (meshSlot == references.Count)
        {
            meshSlot = 0;
        }
        GetComponent<MeshFilter>().sharedMesh = references[meshSlot];
    }

    public static void SpawnOrIncrement()
    {
        if (Instance != null)
        {
            Instance.IncrementMesh();
        }
        else
        {
            GameObject.Instantiate(Resources.Load("MeshReference"));
        }
    }
}

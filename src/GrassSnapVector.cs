/// <summary>
/// Chooses whether grass snapping uses world or object-local vectors.
/// </summary>
[System.Serializable]
public enum GrassSnapVector
{
    World,
    ObjectLocal
}

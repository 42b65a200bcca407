/// <summary>
/// Render layer numbers set on game objects: NGUI is the layer the UI cameras draw.
/// </summary>
public enum SetLayers
{
    NGUI = 5
}

/// <summary>
/// Render layer numbers set on game objects: AugGraphics is the UI layer (5) that menu item
/// sparks are drawn on.
/// </summary>
public enum Layer
{
    AugGraphics = 5
}

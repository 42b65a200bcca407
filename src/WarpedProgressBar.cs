/*
 * The in-game zoom slider: a plain slider whose value (0-1) IngameUI sets from the camera's zoom
 * and IngameCamera.OnSliderZoom reads back when the player drags it.
 */

/// <summary>
/// The zoom slider of the in-game HUD.
/// </summary>
public class WarpedProgressBar : UISlider
{
}

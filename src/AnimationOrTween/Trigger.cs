/*
 * Input events that can start a tween, with True and False variants for hover, press, activate and
 * select; OnClick is 0.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// When the OnMouseHover, OnClick, OnDoubleClick, OnPress, or OnHover events get called, what should be done?
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}

/*
 * Moves one popup through inactive, popping up, active and popping down, using PopupManager's
 * shared scale and alpha curves over transitionTime2 seconds of unscaled time. Popup refuses while
 * another counted window is up; otherwise it closes the rest instantly, stores the three callbacks
 * and starts popping up. Update advances the state when each transition ends. SetState keeps the
 * object's active flag and PopupManager's stack in step with the state, and the enable and disable
 * handlers catch outside toggling.
 */
using UnityEngine;
using System.Collections.Generic;


public class PopupWindow : MonoBehaviour
{
	[Header ("Public Members")]
	public UIWidget parentWidget;
	
	public UILabel titleLabel;
	public UILabel bodyLabel;
	
	public UIWidget icon;
    public UIWidget secondIcon;
    
	public UIWidget okButton;
	public UIWidget cancelButton;
	public UIWidget closeButton;
	
	/// <summary>
	/// Stored by Popup on each show; this class does not invoke them itself.
	/// </summary>
	public MenuManager.ButtonCallback cachedOkFunction;
	public MenuManager.ButtonCallback cachedCancelFunction;
	public MenuManager.ButtonCallback cachedCloseFunction;
	
	[Header ("Debug (ReadOnly)")]
	public WindowState myState;
	public WindowState lastState;
	public float transitionPercent;
	public float stateChangeTimestamp;
	/// <summary>
	/// Length in seconds of popping up, and separately of popping down.
	/// </summary>
	public float transitionTime2 = 0.34f;
    
    public List<GameObject> optionalEyeCandyItems = new List<GameObject>();

	private void SetState(WindowState inState)
	{
		lastState = myState;
		// myState changes before the SetActive calls below, so OnEnable and OnDisable see the new
		// state. Enabling during poppingup logs nothing, and disabling during inactive does not
		// call SetState again.
		myState = inState;
		
		// Uses unscaled time, so transitions still run when the time scale is zero.
		stateChangeTimestamp = Time.unscaledTime;
		
		if(myState == WindowState.inactive)
		{
			gameObject.SetActive(false);
			PopupManager.Instance.RemoveFromStack(this);
		}
		else if(myState == WindowState.poppingup)
		{
            // Restores the close button on every show, undoing any earlier
            // EnableCloseButton(false).
            EnableCloseButton(true);
			gameObject.SetActive(true);
			PopupManager.Instance.AddToStack(this);
		}
		else if(myState == WindowState.active)
		{
			SoundManager.Instance.PlaySound(SoundID.window_open);
		}
		else if(myState == WindowState.poppingdown)
		{
		}
	}
    
    public void EnableCloseButton(bool inState)
    {
        // Enabling gives full alpha and turns the collider on. Disabling dims to 0.2 and turns the
        // collider off. Either way it does nothing without a close button.
        if(inState == true)
        {
            if(closeButton != null)
            {
                closeButton.alpha = 1f;
                closeButton.GetComponent<Collider2D>().enabled = true;
            }
        }
        else
        {
            if(closeButton != null)
            {
                closeButton.alpha = 0.2f;
                closeButton.GetComponent<Collider2D>().enabled = false;
            }
        }
    }
	
	public void OnEnable()
	{
		// Logs when the window is enabled while its state says closed or closing.
		if(myState == WindowState.inactive || myState == WindowState.poppingdown)
		{
			Debug.LogError("PopupWindow enabled during invalid state: " + myState + " | " + gameObject);
		}
	}
	
	public void OnDisable()
	{
		// If something outside disables the window while it is up or opening, this forces it
		// inactive, which also removes it from the manager's stack.
		if(myState == WindowState.active || myState == WindowState.poppingup)
		{
			Debug.LogError("Popup window disabled prematurely - manually setting state: state=" + myState + " | " + gameObject);
			SetState(WindowState.inactive);
		}
	}
    
    public void HideUniqueItems()
    {
        for(int ii = 0; ii < optionalEyeCandyItems.Count; ++ii)
        {
            if(optionalEyeCandyItems[ii] != null)
            {
                optionalEyeCandyItems[ii].gameObject.SetActive(false);
            }
        }
    }
    
    //helper wrapper for keeping track of which unique ios are on
    public void ShowUniqueItem(PopupEyeCandy inItem)
    {
        ShowUniqueItem(inItem.ToString());
    }
    
    public void ShowUniqueItem(string itemName)
    {
        // The match ignores case. The item whose object name matches is shown and every other item
        // is hidden, so a name with no match hides them all.
        string lower = itemName.ToLowerInvariant();
        for(int ii = 0; ii < optionalEyeCandyItems.Count; ++ii)
        {
            if(optionalEyeCandyItems[ii] != null)
            {
                optionalEyeCandyItems[ii].gameObject.SetActive(optionalEyeCandyItems[ii].gameObject.name.ToLowerInvariant() == lower);
            }
        }
    }

    public float timePassed
    {
        get { return Time.unscaledTime - stateChangeTimestamp; }
    }

	public void Update()
	{
		// With 0.34 s and 0.17 s since the last state change this is 0.5. Popping up reads the
		// curves at 0.5; popping down reads them at 1 - 0.5.
		float safePercent = Mathf.Clamp01(timePassed/transitionTime2);

		if(myState == WindowState.inactive) return;
		if(myState == WindowState.poppingup)
		{
			float popupScale = PopupManager.Instance.popupScaleCurve.Evaluate(safePercent);
			transform.localScale = Vector3.one * popupScale;
			
			float alpha = PopupManager.Instance.popupAlphaCurve.Evaluate(safePercent);
			parentWidget.alpha = alpha;
			
			if(safePercent >= 1f)
			{
				SetState(WindowState.active);
			}
		}
		else if(myState == WindowState.active)
		{
			
		}
		else if(myState == WindowState.poppingdown)
		{
			float popupScale = PopupManager.Instance.popupScaleCurve.Evaluate(1f- safePercent);
			transform.localScale = Vector3.one * popupScale;
			
			float alpha = PopupManager.Instance.popupAlphaCurve.Evaluate(1f-safePercent);
			parentWidget.alpha = alpha;
			
			if(safePercent >= 1f)
			{
				SetState(WindowState.inactive);
			}
		}
	}
	
	public void Popup()
	{
        //if for some reason we get this show called, just nullcallback it
		Popup(new MenuManager.ButtonCallback(NullCallback), new MenuManager.ButtonCallback(NullCallback), new MenuManager.ButtonCallback(NullCallback));
	}
    
    public void Popup(MenuManager.ButtonCallback inOKFunction, MenuManager.ButtonCallback inCancelFunction, MenuManager.ButtonCallback inCloseFunction)
	{
		// Refuses while a window other than unlock, refill or login is opening or shown. Those
		// three, and any window popping down, are closed instantly below instead.
		if(PopupManager.Instance.isAnyWindowActiveOrActivating)
		{
			Debug.LogError("Tried to activate popup while something is already active! " + gameObject);
			return;
		}
		
		PopupManager.Instance.CloseAllPopups(this);

		cachedOkFunction = inOKFunction;
		cachedCancelFunction = inCancelFunction;
		cachedCloseFunction = inCloseFunction;
		
		SetState(WindowState.poppingup);
	}
	
	public void NullCallback()
	{
		//i know it looks silly but sometimes we just want a window to pop WITHOUT a callback directly attached to it
	}

	public void PopDown(bool instantly = false)
	{
		SetState(WindowState.poppingdown);
		
		// An instant close still passes through poppingdown, so lastState reads poppingdown
		// afterwards and no close sound plays. Otherwise Update animates the close.
		if(instantly)
		{
			SetState(WindowState.inactive);
		}
		else
		{
			SoundManager.Instance.PlaySound(SoundID.window_close);
		}
	}
}

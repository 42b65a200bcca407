/*
 * Shows small popup notifications one at a time. RegisterToast puts a toast in the queue, and
 * Update starts the head of the queue only once interToastDelay1 seconds of unscaled time have
 * passed since the last start, then moves it to the shown list. When more than two toasts are
 * shown, the oldest is told to close. Damage popups reuse a single toast instead of cloning one
 * per hit. The first instance of the component is reachable through the static Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Toaster : MonoBehaviour
{
    public static Toaster Instance;

    [Header("Public Members")]
    public Toast protoToast;
    public Toast lastDamagetoast;
    /// <summary>
    /// Holds the unscaled time of the latest toast start, so the spacing between toasts keeps
    /// running while the game's time scale is zero.
    /// </summary>
    public float lastToastTimestamp;

    public float interToastDelay1 = 0.6f;

    [Header("Debug ReadOnly)")]
    public List<Toast> toasties = new List<Toast>();
    public List<Toast> queue = new List<Toast>();

    /// <summary>
    /// Gives the wait left before the next queued toast may start, never below zero. With a 0.6 s
    /// delay and 0.2 s elapsed it returns 0.4; after 0.9 s the clamp turns -0.3 into 0.
    /// </summary>
    public float timeTillNextToast{
        get{
            float delta = Time.unscaledTime - lastToastTimestamp;
            float timeLeft = interToastDelay1 - delta;
            return Mathf.Clamp(timeLeft, 0, timeLeft);
        }
    }

    public void StartTimer()
    {
        lastToastTimestamp = Time.unscaledTime;
    }

    void Awake()
    {
        // The prototype is only a template for clones, so an active one is reported and switched
        // off before the singleton check runs.
        if( protoToast.gameObject.activeSelf )
        {
            Debug.LogError("Disable the proto toast in the editor!");
            protoToast.gameObject.SetActive(false);
        }
        // The first instance wins; any later one deactivates its own GameObject and never becomes
        // Instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            gameObject.SetActive(false);
            return;
        }
    }

    public void NotifyDamagePopup(float inAmount, string damageString, bool isKillshot = false)
    {
        // Killshots always get the skull icon. Other hits switch to the rifle or sniper icon based
        // on the in-game camera's current weapon, and keep the skull for any other weapon type or
        // when there is no weapon.
        string spriteName = Icon.skullCrossed.spriteName();
        if( !isKillshot )
        {
            if( CameraManager.Instance.cam_ingame.myWeapon != null && CameraManager.Instance.cam_ingame.myWeapon.myWeaponType == WeaponType.rifle )
            {
                spriteName = Icon.rifle.spriteName();
            }
            if( CameraManager.Instance.cam_ingame.myWeapon != null && CameraManager.Instance.cam_ingame.myWeapon.myWeaponType == WeaponType.sniper )
            {
                spriteName = Icon.sniper.spriteName();
            }
        }
        // After the first clone, later hits replay the same damage toast with new text. The amount
        // is truncated, so 12.9 shows as 12.
        if( lastDamagetoast != null )
        {
            lastDamagetoast.Replay(damageString, ((int) inAmount ).ToString(), spriteName );
        }
        else
        {
            lastDamagetoast = Toast.CloneAndSetup(protoToast, damageString, ((int) inAmount ).ToString(), spriteName );
        }
    }

    public void MakeToast(string inTitle, string inBody, string inIcon){
        Toast.CloneAndSetup(protoToast, inTitle, inBody, inIcon);
    }

    public void Update()
    {
        // Comparing against exactly zero works because the getter clamps to 0 once the delay has
        // passed.
        if( timeTillNextToast == 0 && queue.Count > 0 )
        {
            if( queue[0] != null )
            {
                queue[0].ManualStart();
                lastToastTimestamp = Time.unscaledTime;
                toasties.Add(queue[0]);
            }
            // The head is removed even when it is null, so a destroyed toast cannot block the
            // queue.
            queue.RemoveAt(0);
            if( toasties.Count > 2 )
            {
                toasties[0].ForceClose();
            }
        }
    }

    public void RegisterToast(Toast inToast)
    {
        // A toast that is already showing is refused with an error; any other toast waits in the
        // queue for Update.
        if( !toasties.Contains(inToast) )
        {
            queue.Add(inToast);
        }
        else Debug.LogError("Toaster: Attempt to double register a piece of toast!");
    }
    /// <summary>
    /// Removes the toast from whichever list holds it; a toast in neither list is ignored.
    /// </summary>
    public void RemoveToast(Toast inToast)
    {
        if( toasties.Contains(inToast) )
        {
            toasties.Remove(inToast);
        }
        if( queue.Contains(inToast) )
        {
            queue.Remove(inToast);
        }
    }
    public float GetIndex(Toast inToast)
    {
        // Returns the toast's position among the shown toasts; an unregistered toast is logged and
        // treated as index 0.
        int toastIndex = toasties.IndexOf(inToast);
        if( toastIndex < 0 )
        {
            Debug.LogError("Getting index for unregistered toast " + inToast + " | " + inToast.topLabel.text);
            toastIndex = 0;
        }
        return toastIndex;
    }

    public void Cleanup()
    {

    }
}

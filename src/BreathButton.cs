/*
 * HUD button for holding breath. Each frame it mirrors the camera's breathState into sprites.
 * Active shows a draining countdown over a full ring, cooldown dims the button and fills the ring
 * by cooldown progress, and idle hides both. A click or the C key holds breath only when idle.
 */
using UnityEngine;

public class BreathButton : MonoBehaviour
{
    [Header("Public members")]
    public UISprite mainSprite;
    public UILabel countdownLabel;
    public TweenColor colorTweener;
    public UISprite countdownSprite;
    public UISprite cooldownSprite;

    [Header("Debug (ReadOnly)")]
    public float lastTimestamp;
    public BreathState lastBreathState;



    void Update()
    {

        if (CameraManager.Instance != null)
        {
            // The C key runs the same path as a click.
            if (Input.GetKeyDown(KeyCode.C))
            {
                OnClick();
            }

            BreathState state = CameraManager.Instance.cam_ingame.breathState;
            countdownLabel.gameObject.SetActive(false);

            if (state == BreathState.active)
            {
                mainSprite.color = Color.white;
                countdownSprite.gameObject.SetActive(true);
                cooldownSprite.gameObject.SetActive(true);
                cooldownSprite.fillAmount = 1f;
                // The countdown drains as the hold progresses: a breathHoldPercent of 0.3 leaves a
                // fill of 0.7.
                countdownSprite.fillAmount = 1f - CameraManager.Instance.cam_ingame.breathHoldPercent;
            }
            else if (state == BreathState.cooldown)
            {
                // Dimmed to 74% while cooling down.
                mainSprite.color = Color.white * 0.74f;
                countdownSprite.gameObject.SetActive(false);
                cooldownSprite.gameObject.SetActive(true);
                cooldownSprite.fillAmount = CameraManager.Instance.cam_ingame.breathHoldCooldownPercent;
            }
            else if (state == BreathState.idle)
            {
                mainSprite.color = Color.white;
                countdownSprite.gameObject.SetActive(false);
                cooldownSprite.gameObject.SetActive(false);
                cooldownSprite.fillAmount = CameraManager.Instance.cam_ingame.breathHoldCooldownPercent;
            }

            lastBreathState = state;
        }


    }

    public void OnClick()
    {
        if (CameraManager.Instance != null)
        {
            BreathState state = CameraManager.Instance.cam_ingame.breathState;
            if (state == BreathState.idle)
            {
                CameraManager.Instance.cam_ingame.sel_HoldBreath();
            }
        }
    }
}

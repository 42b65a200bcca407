/*
 * Runs the level-intro camera. Over tweenTime seconds it glides from a point on one side of the
 * intro biped to the mirrored point on the other, eased by an animation curve, while facing the
 * biped and copying its pose onto CameraManager's main camera. ManualStart resets the timers,
 * plays the intro music and sets up the boss banner for the level type, then hands off to the base
 * class. Each Update also reveals instruction text in steps and spawns an explosion particle under
 * each segment of the title label.
 */
using UnityEngine;

public class IntroCamera : CameraBase
{
    [Header("Public Members")]
    public AnimationCurve myAnimator;

    public UILabel titleLabel;
    public UILabel bodyLabel;
    public UIWidget bossWidget;
    public UILabel bossTitleWidget;
    public UILabel bossCounterWidget;

    [Header("Debug (Readonly)")]
    public Vector3 cachedMovementVector = Vector3.right;
    public Vector3 cachedMovementNormal;

    public float cachedMovementLength;
    public float currentTime;

    public float introTimerValue;
    public float lastIntroTimerValue;

    /// <summary>
    /// Offsets in the biped's local space, 1.5 up and 2 ahead, moving from local +x to -x.
    /// </summary>
    private Vector3 startOffset = new Vector3(.50f, 1.50f, 2.00f);
    private Vector3 endOffset = new Vector3(-.50f, 1.50f, 2.00f);

    public float tweenTime = 6.00f;

    /// <summary>
    /// Gives a world point when an intro biped exists; otherwise the raw offset is used as a world
    /// position.
    /// </summary>
    public Vector3 transformedStart
    {
        get
        {
            if (LevelBlob.Instance != null && LevelBlob.Instance.introBiped != null)
                return LevelBlob.Instance.introBiped.transform.TransformPoint(startOffset);
            else
                return startOffset;
        }
    }

    public Vector3 transformedEnd
    {
        get
        {
            if (LevelBlob.Instance != null && LevelBlob.Instance.introBiped != null)
                return LevelBlob.Instance.introBiped.transform.TransformPoint(endOffset);
            else
                return endOffset;
        }
    }

    /// <summary>
    /// Recomputed on each access, so the path follows the biped if it moves.
    /// </summary>
    public void UpdateMovementVectors()
    {
        cachedMovementVector = transformedEnd - transformedStart;
        cachedMovementNormal = cachedMovementVector.normalized;
        cachedMovementLength = cachedMovementVector.magnitude;
    }

    public override CameraBase ManualStart()
    {
        currentTime = 0f;
        UpdateMovementVectors();
        introTimerValue = 0f;
        lastIntroTimerValue = 0f;
        SoundManager.Instance.PlaySound(SoundID.music_intro);
		SoundManager.Instance.PlaySound(SoundID.music_sunnyday);
        // Special levels show the banner with no title and a fixed message.
        if (LevelManager.Instance.currentLevelType == LevelType.special)
        {
            bossWidget.gameObject.SetActive(true);
            bossTitleWidget.text = string.Empty;
            bossCounterWidget.text = "You have to be quick!";
        }
        else if (LevelManager.Instance.currentLevelType == LevelType.boss)
        {
            bossWidget.gameObject.SetActive(true);
            bossTitleWidget.text = LevelBlob.Instance.optionalBossTitle;
            // The counter is progress plus one out of a fixed 8, so a progress of 2 shows "[b]BOSS
            // 3 / 8", where [b] is NGUI bold markup.
            int tCurrentBossIndex = LevelManager.Instance.GetCompletionProgress(LevelManager.Instance.groupFromWorld(LevelManager.Instance.currentLevelWorld), LevelManager.Instance.currentLevelType);
            bossCounterWidget.text = "[b]BOSS " + (tCurrentBossIndex + 1).ToString() + " / 8";
        }
        else
        {
            bossWidget.gameObject.SetActive(false);
        }

        return base.ManualStart();
    }

    public float completionPercent
    {
        get
        {
            // For example, 3 seconds into a 6-second tween gives 0.5.
            return Mathf.Clamp01(currentTime / tweenTime);
        }
    }

    public float tweenedCompletionPercent
    {
        get
        {
            // The curve output is clamped, so an overshooting curve cannot carry the camera past
            // either end.
            return Mathf.Clamp01(myAnimator.Evaluate(completionPercent));
        }
    }

    public Vector3 translatedMovementVector
    {
        get
        {
            UpdateMovementVectors();
            // Equals the full path scaled by the eased percent: the distance travelled so far.
            return cachedMovementNormal * (cachedMovementLength * tweenedCompletionPercent);
        }
    }

    /// <summary>
    /// Starts from transformedStart lowered by introCamHeightOffset, then adds the distance
    /// travelled. Without a biped it starts from world Vector3.right. It reads LevelBlob.Instance
    /// without a null check, and Update guards that.
    /// </summary>
    public Vector3 worldMovementVector
    {
        get
        {
            UpdateMovementVectors();

            Vector3 bipedOffset = Vector3.right;
            if (LevelBlob.Instance.introBiped != null)
            {
                bipedOffset = this.transformedStart + Vector3.down * LevelBlob.Instance.introCamHeightOffset;
            }

            bipedOffset += translatedMovementVector;

            return bipedOffset;
        }
    }

	public void Update()
	{
        if (GameState.isPaused)
        {
            return;
        }

        if (LevelBlob.Instance == null)
        {
            return;
        }

        // Clamped, so the camera stops at the end point once tweenTime is reached.
        currentTime = Mathf.Clamp(currentTime + Time.deltaTime, 0f, tweenTime);

        if (LevelBlob.Instance.numEnemyKillsToComplete > 0)
        {
            // Advances three steps per second. A new block appears each time the integer part goes
            // up, and if one frame jumps two integers, only the later step is shown.
            introTimerValue += Time.deltaTime * 3f;
            if ((int)introTimerValue > (int)lastIntroTimerValue)
            {
                //New block of text to show
                if (introTimerValue < LevelBlob.Instance.numEnemyKillsToComplete + 1)
                {
                    titleLabel.text = LevelBlob.Instance.GetInstructionString((int)introTimerValue, false, false);
                    bodyLabel.text = LevelBlob.Instance.extendedInstructionString;

                    //Unity is destructing our top label, so we have to reonfigure it first.
                    titleLabel.UpdateNGUIText();
                    // Measures the title's printed width after refreshing NGUIText from the label,
                    // then scales it by 3.
                    Vector2 tLabelSizePixels = NGUIText.CalculatePrintedSize(titleLabel.text);

                    //Upscale because NGUI's print call doesn't factor in scale
                    tLabelSizePixels *= 3;

                    //compute bounds of the known label
                    Bounds tBounds = NGUIMath.CalculateAbsoluteWidgetBounds(titleLabel.transform);

                    float bHeight = tBounds.max.y - tBounds.min.y;

                    Debug.DrawLine(Vector3.zero, (tBounds.center - Vector3.right * tLabelSizePixels.x * 0.5f / 1280f));

                    //Subdivide width depending on count
                    float tStart = tBounds.center.x - (tLabelSizePixels.x * 0.5f / 1280f);
                    float tEnd = (tBounds.center.x + (tLabelSizePixels.x * 0.5f / 1280f));
                    float subWidth = (tEnd - tStart) / (LevelBlob.Instance.numEnemyKillsToComplete);

                    // Floor(v-1)+0.5 is the middle of segment k-1. With 4 kills, step 1 gives 0.5
                    // (the first segment) and step 4 gives 3.5 (the last).
                    float testProgress = (Mathf.Floor(introTimerValue - 1) + 0.5f);


                    //Next part of the subdivision from the last label
                    float currentX = tStart + subWidth * testProgress;

                    //spawn an explosion at that position
                    ExplosionGraphics gType = (LevelManager.Instance.currentLevelType == LevelType.special) ? ExplosionGraphics.levelExplosionSpecial : ExplosionGraphics.levelExplosionRegular;

                    ParticleBase granuleParticle = ParticleManager.Instance.SpawnParticle(gType, Vector3.zero);
                    // Placed at the bottom edge of the label bounds, nudged 0.02 along -z.
                    granuleParticle.transform.position = new Vector3(currentX, tBounds.center.y - bHeight * 0.5f, tBounds.center.z - 0.02f);

                    granuleParticle.transform.localScale = Vector3.one * 0.05f;
                    // Special levels shrink the particle a further tenfold, to 0.005.
                    if (LevelManager.Instance.currentLevelType == LevelType.special)
                    {
                        granuleParticle.transform.localScale *= 0.1f;
                    }
                    granuleParticle.transform.forward = Vector3.right * 0.9f + Vector3.up * 0.1f;
                    granuleParticle.gameObject.layer = (int)SetLayers.NGUI;
                }
            }
            // Updated every frame, so the integer comparison above catches each crossing exactly
            // once.
            lastIntroTimerValue = introTimerValue;
        }
        else
        {
            // With no kill target, the title shows the uncached instruction string every frame.
            titleLabel.text = LevelBlob.Instance.uncachedInstructionString;
        }

        transform.position = worldMovementVector;

        // Only with a biped does the camera turn to face it and push its position, direction and a
        // 70-degree field of view onto the main camera.
        if (LevelBlob.Instance.introBiped != null)
        {
            transform.forward = LevelBlob.Instance.introBiped.transform.forward * -1;
            CameraManager.Instance.myCamera.transform.forward = transform.forward;
            CameraManager.Instance.myCamera.transform.position = transform.position;
            CameraManager.Instance.myCamera.fieldOfView = 70;
        }
	}
}

/*
 * Controls global slow motion by setting Time.timeScale and the physics timestep every frame from
 * a four-state machine: regular, slowingDown, slow, speedingup, then back to regular.
 * RegisterKillCam claims a single target and calls UpdateSlowMotion, which stores the hold speed
 * and hold duration and starts the slowdown ramp. Update blends the time scale using progress
 * measured in unscaled time, so the ramps keep their real-time length however slow the game runs.
 * A sequenceTime of -1 holds the slow state until EndInfiniteSequenceForTarget is called, and a
 * destroyed target ends any sequence at once.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class MotionManager : MonoBehaviour
{
	/// <summary>
	/// The first instance to wake keeps this reference; any later instance deactivates its own
	/// GameObject.
	/// </summary>
	public static MotionManager Instance;


	[Header("Debug (Readonly)")]
	public SlowMode currentMode = SlowMode.regular;
	public Selectable currentTarget;
	/// <summary>
	/// This is the length of the slow hold in unscaled seconds. A value of -1 marks an indefinite
	/// hold.
	/// </summary>
	public float sequenceHoldTimeMax = 0.0f;
	public float sequenceHoldTimeScale = 0.0f;
	public bool automaticSpeedup = false;
	public float lastModeTime = 0.0f;
	public float currentModeMaxDuration = 2.0f;
	/// <summary>
	/// Because this flag is static, only the first instance copies the engine's fixedDeltaTime,
	/// before SetScale changes it. Any later instance keeps its own field value.
	/// </summary>
	public static bool firstRun = true;
	public float DEFAULT_FIXED_TIMESTEP = 0.02f;
	public const float DEFAULT_TIMESCALE = 1.0f;

	public enum SlowMode
	{
		regular = 0,
		slowingDown,
		slow,
		speedingup
	}

	public static bool inSequence
	{
		get
		{
			if (Instance == null)
			{
				return false;
			}
			return !(Instance.currentMode == MotionManager.SlowMode.regular);
		}
	}

	void Awake()
	{
		

		if (firstRun)
		{
			firstRun = false;
			DEFAULT_FIXED_TIMESTEP = Time.fixedDeltaTime;
		}
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            this.gameObject.SetActive(false);
            return;
        }
	}

	/// <summary>
	/// Returns 0 during an indefinite hold. Otherwise it returns elapsed time divided by duration,
	/// clamped to 0..1; for example, 3 s into a 6 s hold gives 0.5.
	/// </summary>
	public float percentAtCurrentMode
	{
		get
		{
			if (currentMode == SlowMode.slow && !automaticSpeedup)
			{
				return 0;
			}
			return Mathf.Clamp01(timeAtCurrentMode / currentModeMaxDuration);
		}
	}

	public float timeAtCurrentMode
	{
		get
		{
			return Time.unscaledTime - lastModeTime;
		}
	}

	/// <summary>
	/// Restarts the mode timer. The default duration of 1 sets one-second ramps.
	/// </summary>
	public void SetMode(SlowMode inMode, float inDuration = DEFAULT_TIMESCALE)
	{
		currentMode = inMode;
		lastModeTime = Time.unscaledTime;
		currentModeMaxDuration = inDuration;
		if (inMode == SlowMode.regular)
		{
			currentTarget = null;
		}
	}

	void SetScale(float timeTarg)
	{
		Time.timeScale = timeTarg;

		bool cinAffectsTimestep = false;
		// While the bullet camera is zooming (zoomPercent < 1), physics steps only once per scaled
		// second.
		if (CameraManager.Instance != null && CameraManager.Instance.currentMode == CamMode.BULLET)
		{
			if (CameraManager.Instance.cam_bullet.zoomPercent < 1.0f)
			{
				cinAffectsTimestep = true;
			}
		}
		if (cinAffectsTimestep)
		{
			Time.fixedDeltaTime = 1.0f;
			Time.maximumDeltaTime = 10.0f;
		}
		else
		{

			// The physics step scales with the time scale. For example, 0.02 at a time scale of
			// 0.25 gives 0.005, or 0.01 on Tier1 hardware, and maximumDeltaTime is double that
			// value.
			float timestep = DEFAULT_FIXED_TIMESTEP * (Time.timeScale / DEFAULT_TIMESCALE);
			Time.fixedDeltaTime = Graphics.activeTier == GraphicsTier.Tier1 ? timestep * 2.0f : timestep; 
			Time.maximumDeltaTime = Time.fixedDeltaTime * 2.0f;
		}
	}

	public void Update()
	{
		if (GameState.isPaused)
		{
			SetScale(0.0f);
			return;
		}
		float timeTarg = DEFAULT_TIMESCALE;

		// A destroyed or cleared target ends the sequence at once, with no speed-up ramp.
		if (currentMode != SlowMode.regular && currentTarget == null)
		{
			EndInfiniteSequence(true);
		}

		if (currentMode == SlowMode.regular)
		{
			timeTarg = DEFAULT_TIMESCALE;
		}

		//From current to holding slow
		if (currentMode == SlowMode.slowingDown)
		{
			float fracDone = percentAtCurrentMode;
			timeTarg = Mathf.Lerp(DEFAULT_TIMESCALE, sequenceHoldTimeScale, fracDone);
			if (percentAtCurrentMode == 1.0f)
			{
				SetMode(SlowMode.slow,sequenceHoldTimeMax);
			}
		}

		//Stable slowdown (and kill cam)
		if (currentMode == SlowMode.slow)
		{
			timeTarg = sequenceHoldTimeScale;
			// Without automaticSpeedup, percentAtCurrentMode stays 0 here, so the slow state never
			// ends by itself.
			if (percentAtCurrentMode == 1.0f && automaticSpeedup)
			{
				SetMode(SlowMode.speedingup, DEFAULT_TIMESCALE);
			}
		}

		//From slow to normal
		if (currentMode == SlowMode.speedingup)
		{
			float fracDone = percentAtCurrentMode;
			timeTarg = Mathf.Lerp(sequenceHoldTimeScale, DEFAULT_TIMESCALE, fracDone);
			if (percentAtCurrentMode == 1.0f)
			{
				SetMode(SlowMode.regular, DEFAULT_TIMESCALE);
			}
		}

		SetScale(timeTarg);
	}

	public void ClearAll()
	{
		// Resets the state and time scale immediately, leaving the timer and hold settings as they
		// are.
		currentMode = SlowMode.regular;
		SetScale(DEFAULT_TIMESCALE);
		currentTarget = null;
	}

	public void EndInfiniteSequenceForTarget(Selectable inSelectable, bool instant = false)
	{
		// The request is refused if a different target owns the sequence, or if the current hold
		// is not indefinite (-1).
		if (currentTarget != null && inSelectable != currentTarget)
		{
			Debug.LogError("Attempt to end sequence for wrong garget: current="+currentTarget+" input=" + inSelectable);
			return;
		}

		if (sequenceHoldTimeMax != -1.0f)
		{
			Debug.LogError("Attempt to end indefinite sequence, but we're not in an indefinite sequence.");
			return;
		}

		EndInfiniteSequence();
	}

	public void EndInfiniteSequence(bool instant = false)
	{
		if (instant)
		{
			SetMode(SlowMode.regular, DEFAULT_TIMESCALE);
		}
		else
		{
			SetMode(SlowMode.speedingup, DEFAULT_TIMESCALE);
		}
	}

	public void UpdateSlowMotion(float sequenceTime = 6.0f, float inTargetSpeed = 0.25f, bool instantStart = false)
	{
		sequenceHoldTimeMax = sequenceTime;
		sequenceHoldTimeScale = inTargetSpeed;
		// A sequenceTime of -1 turns off automatic speed-up; any larger value ends the hold after
		// that many seconds.
		automaticSpeedup = (sequenceTime > -1.0f);
		SetMode(SlowMode.slowingDown, DEFAULT_TIMESCALE);
		// instantStart skips the slowdown ramp by applying the hold speed now and going straight
		// to the slow state.
		if (instantStart)
		{
			SetScale(inTargetSpeed);
			SetMode(SlowMode.slow, sequenceHoldTimeMax);
		}
	}


	/// <summary>
	/// Initiates cinema mode for the given Selectable
	/// </summary>
	/// <param name="inSelectable"></param>
	/// <param name="sequenceTime"></param>
	/// <param name="inTargetSpeed"></param>
	/// <param name="instantStart"></param>
	public void RegisterKillCam(Selectable inSelectable, float sequenceTime = 6, float inTargetSpeed = 0.25f, bool instantStart = false)
	{
		// The broadcast is sent before the busy check, so a rejected registration still
		// broadcasts.
		SelectableManager.Instance.BroadcastSoundOrAlert(BroadcastAction.enteringCinematicMode);
		// Only one target can hold slow motion at a time. SetMode(regular) clears it when the
		// sequence ends.
		if (currentTarget != null)
		{
			
			Debug.Log("MotionManager.RegisterKillCam(): busy " + inSelectable.gameObject);
			return;
		}
		currentTarget = inSelectable;
		UpdateSlowMotion(sequenceTime, inTargetSpeed, instantStart);

	}

}

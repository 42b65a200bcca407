/*
 * Drives a non-player character through a two-level state machine: a macro state and a sub state
 * whose lowercased name must begin with the macro state's lowercased name. Broadcasts,
 * path-completion callbacks, damage and timers call the OnAction_ and sel_ methods, and most of
 * these end in SetState. SetState stops every script in ai_scripts and then starts only the ones
 * the new sub state needs. While the camera is in intro or unset mode, a requested state is cached
 * and the biped idles; Tick applies the cached state once the camera reaches ingame mode, and also
 * runs tagging, the timed auto-alert, the cover timeout and the randomised fire cadence.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// A posable object that wraps an animated biped.
// The user should be able to plonk this down in a scene, assign a path, and have it go
// into shoot-out mode once ALERT has been triggered.
// In the meantime, while there is no alert, the biped should idle around, following a set of triggerable, semi-randomised paths, and pausing at patrol points.

public class BipedBase : DamageTaker {
	[Header("BIPED States (Readonly)")]
	public MacroState currentMacroState;
	public SubState currentSubState;

	[Space(8)]
	public MacroState lastMacroState;
	public SubState lastSubState;
	[Space(8)]
	public MacroState cachedMacroState;
	public SubState cachedSubState;
	public StateOptions cachedStateOptions;
	public bool cachedStateWaiting =false;

	/// <summary>
	/// SetState pairs macro and sub states only by name prefix, so renaming a member here or in
	/// SubState can make transitions be rejected.
	/// </summary>
	public enum MacroState
	{
		IDLE,	//Walking around as if unaware of player presence.
		SHOOTING,	//Gone to cover, shooting at player.
		FLEE,	//Orientating to run away from player
		INVESTIGATE,
		CATDEAD,	//BIPED hit with killshot
		ESCAPED	//BIPED ran away
	}

	/// <summary>
	/// Each name must start with its macro state's name, compared lowercased: shooting_coverFire
	/// passes with SHOOTING, while pairing it with FLEE makes SetState log a mismatch and change
	/// nothing.
	/// </summary>
	public enum SubState
	{
		idle_anim,
		idle_patrolPoints,
		idle_walktopointordefaultexit,
		idle_testPoint,
		idle_walking_to_patrol_points,
		shooting_seekingCover,
		shooting_coverFire, 
		shooting_damage,
		shooting_reload,
		flee_normal,
		flee_damaged_DEPRECATED, 
		flee_falter, 
		flee_toCar,
		flee_driving,
		flee_Cower,
		investigate_walk,
		investigate_look,

		catdead_ragdoll,
		escaped_complete, 

	}

	/// <summary>
	/// Set on the first lethal hit in TakeDamageFromDamageSource so ragdoll injuries and stats are
	/// applied once per life; SetInitialSpawnFlags clears it again.
	/// </summary>
	public bool didApplyDeathEffects = false;
	
	/// <summary>
	/// Tick calls sel_Flee once timeAtCurrentSubState in shooting_coverFire exceeds this many
	/// seconds; any value of -1 or lower turns the timeout off.
	/// </summary>
	public float timeToStayInCover = 5.0f;	//BIPED should only stay in cover for so long before fleeing
	[Header("BIPED Public")]
	public bool isBadGuy;
	public PreviewType myPreviewType;
	public bool hasEscaped =false;
	public bool failOnFlee;
	public bool failOnDamage;

	public float respawnDelay = 1f;

	/// <summary>
	/// Carried through SetState; the shown code reads only startInIdleAnimation, which is forwarded
	/// to AI_PatrolPoints when entering idle_patrolPoints.
	/// </summary>
	public enum StateOptions
	{
        none,	//The default option.
		randomiseLocation,
		FORCEINIT,
		startInIdleAnimation
	}

	/// <summary>
	/// Responses chosen per event in the inspector; each OnAction_ handler checks its own subset of
	/// these values.
	/// </summary>
	public enum ResponseAction
	{
		coverFireTimedFlee,
		alert,	//Trigger the shoot-out mode
		runToCar,
		flee,	//Start running away
		cower,	//Crouch and arms out in front covering eyes. Stay still
		investigate,
		levelFailed,
		despawn,	//Just vanish from the scene. Don't respawn.
		despawnRespawn,	//Reappear somewhere else in the scene.
	}

	/// <summary>
	/// Compared in Tick against timeWhenSpawned in unscaled time; since Tick resets timeWhenSpawned
	/// every frame in intro camera mode, the countdown only starts once the intro ends.
	/// </summary>
	public float autoAlertTime = 0;	//Used for auto-triggering the alert system for bipeds. Default 0 means no auto alert
	
	public Vector3 pointOfInterest = Vector3.one;
	public bool alwaysGotoNearestExitPoint = true;
	public ExitPoint myExitPoint;
	public GameObject myCar;
	public ResponseAction gotShotAction = ResponseAction.alert;
	public ResponseAction soundHeardAction = ResponseAction.investigate;
	public ResponseAction escapedAction = ResponseAction.despawnRespawn;
	public ResponseAction deathAction = ResponseAction.despawnRespawn;

	public bool overrideClaimedCoverSpots = false;	//If true, the closest coverpoint will be used, even if it's already in use.
	public bool alwaysClaimClosestPath = false;
	public CoverGroup myCoverGroup;
	public ResponseAction bodyFoundAction;
	public ResponseAction alertAction;

	[Header("BIPED Public Components")]
	public List<NPCWeapon> availableWeapons = new List<NPCWeapon>();
	public NPCWeaponTypes myWeaponType = NPCWeaponTypes.weap_Ak47;

	public Wobbler myWobbler;
	public List<AIBase> ai_scripts = new List<AIBase>();
	public PartsManager partsManager;
	public BipedRagdoll ragdoll;
	public Animator myAnimator;	//Animator should always be defined here, so that the AIBase can swap animators easily

	public NavMeshAgent navAgent;

	public Vector3 lastPointOfInterest = Vector3.zero;

	/// <summary>
	/// Writing false through the alerted property logs an error and calls Debug.Break, which pauses
	/// play in the editor; the shown code only ever sets it to true.
	/// </summary>
	public bool _alerted = false;
	public bool alerted {
		get {
			return _alerted;
		}
		set {
			if (!value) {
				Debug.LogError("Trace this");
				Debug.Break();
			}
			_alerted = value;
		}
	}

	public bool didTimedAlert = false;

	public float timeWhenSpawned;

	public SoldierSpawner mySpawner;
	public float timeAtCurrentMacroState = 0;
	public float timeAtCurrentSubState = 0;
	/// <summary>
	/// Makes the first shot fired from cover broadcast a global alert (radius -1) exactly once;
	/// SetInitialSpawnFlags does not reset it.
	/// </summary>
	public bool didBroadcastAlertFirstTimeIShotMyWeapon = false;

	//Weapon Stuff

	[Header ("BIPED (Readonly)")]
	public NPCWeapon _myWeapon;
	/// <summary>
	/// Set on the first call of SpawnMyWeapon, so neither that method nor the myWeapon getter ever
	/// searches again, even if no weapon was found.
	/// </summary>
	public bool hasCheckedForWeapon = false;
	public bool ShouldShowHealthBar
	{
		get{
			return !dead;
		}
	}
	/// <summary>
	/// Cleans up and deactivates every entry in availableWeapons, then initialises the one whose
	/// GameObject name equals the myWeaponType enum name ignoring case, e.g. weap_Ak47 matches an
	/// object named "WEAP_AK47". With NPCWeaponTypes.none or no matching name, _myWeapon stays
	/// null.
	/// </summary>
	public void SpawnMyWeapon()
	{
		if (hasCheckedForWeapon) {
			return;
		}
		hasCheckedForWeapon =true;
		
		foreach(NPCWeapon inCheckWeap in availableWeapons)
		{
			inCheckWeap.Cleanup();
			inCheckWeap.gameObject.SetActive(false);
		}
		
		if (myWeaponType == NPCWeaponTypes.none) {	//The biped has no weapon
            return;   
        }

		if (_myWeapon != null) {	//We've already got a weapon
			return;
		}

		string inMatchString = myWeaponType.ToString().ToLowerInvariant();
		foreach(NPCWeapon inCheckWeap in availableWeapons)
		{
			if (inCheckWeap.name.ToLowerInvariant() == inMatchString) {
				//we've found a match
				_myWeapon = inCheckWeap;
				_myWeapon.Init();
				// The laser and muzzle flash references are taken from the chosen weapon, so
				// Tick's firing and the sel_ laser methods act on that weapon's parts.
				laser = myWeapon.laser;
				myMuzzleFlash = myWeapon.myMuzzleFlash;
				_myWeapon.ManualStart();
				break;
			}
		}
	}
	/// <summary>
	/// Spawns the weapon lazily on first access; returns null for NPCWeaponTypes.none or when no
	/// weapon name matched.
	/// </summary>
	public NPCWeapon myWeapon
	{
		get{
			if (_myWeapon != null) {
				return _myWeapon;
			}

			if (!hasCheckedForWeapon) {
				SpawnMyWeapon();
			}
			return _myWeapon;
		}
	}
	
	public GameObject muzzleFlashPrefab;
	public MuzzleFlash myMuzzleFlash;
	public Laser laser;

	public CoverPoint lastCoverPoint; //Where we were last in cover

	[Space(8)]
	public bool addedHealthLabel = false;


	public Vector3 spawnedPosition = Vector3.zero;

	/// <summary>
	/// Records where the biped starts; unless a SoldierSpawner is currently loading a character,
	/// the weapon is prepared, the name is suffixed and the object is deactivated, so bipeds placed
	/// straight into a scene start inactive.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		spawnedPosition = transform.position;

		if (!SoldierSpawner.isLoadingCharacter) {
			SpawnMyWeapon();
			gameObject.name += "_NOTSPAWNEDBYSPAWNER";
			gameObject.SetActive(false);
		}
	}
	bool hasSetInitialSpawnFlags =false;
    public override void Start()
	{
		base.Start();

		if (!hasSetInitialSpawnFlags) {
			hasSetInitialSpawnFlags =true;
			SetInitialSpawnFlags();	//Either set in Instantiate via Spawner, or when the scene is loaded
		}

		// Unscaled time keeps slow motion or a zero timeScale from stretching the auto-alert
		// countdown.
		timeWhenSpawned = Time.unscaledTime;

		// Intro-preview bipeds register with the level blob, and on special levels they are
		// switched off straight away.
		if (myPreviewType == PreviewType.previewOnly || myPreviewType == PreviewType.both) {
			LevelBlob.Instance.RegisterIntroBiped(this);

			if (LevelManager.Instance.currentLevelType == LevelType.special) {
				Debug.Log("Disabling intro solider due to level type ");
				this.gameObject.SetActive(false);
			}
		}

		if (partsManager != null) {
			partsManager.UpdatePartsOffScreen(true);
		}

		RandomiseTriggerRefillMultiplier();
    }

	public float triggerRefilMultiplier = 1;

	/// <summary>
	/// Gives a multiplier between 0.8 and 1.0; with Tick's threshold of 1.0, a full trigger cycle
	/// takes from 1/1.0 = 1 second up to 1/0.8 = 1.25 seconds of game time.
	/// </summary>
	public void RandomiseTriggerRefillMultiplier()
	{
		triggerRefilMultiplier = 0.8f + Random.Range(0, 0.2f);
	}

    /// <summary>
    /// Resets per-life flags; called from Start and sel_RESPAWN. cachedBiped is what
    /// OnAction_HeardSound reads on a damage source to tell a gunshot from other sounds.
    /// </summary>
    public void SetInitialSpawnFlags()
	{
		cachedBiped = this;
		didTimedAlert =false;
		hasEscaped =false;
		didApplyDeathEffects =false;
		timeWhenSpawned = Time.unscaledTime;
		lastPointOfInterest = Vector3.zero;
		if (laser != null) {
			laser.SetParentBiped(this);
		}
	}

	/// <summary>
	/// Adds the label at most once and only while the ingame camera is aiming; Tick keeps calling
	/// this each frame until that holds.
	/// </summary>
	public void AddHealthLabel()
	{
		if (!addedHealthLabel && IngameUI.Instance != null && CameraManager.Instance != null && CameraManager.Instance.cam_ingame.myState == ShootyState.aimingAtThings) {
			addedHealthLabel =true;
			IngameUI.Instance.AddLabelToBiped(this);
		}
	}

	/// <summary>
	/// The first block ignores bipeds that are dead, killed or escaped, and both level pass and
	/// level fail make them flee. The second block lets living bipeds react to the first ALERT and
	/// to sounds, while a dead one only solidifies its ragdoll when cinematic mode begins.
	/// </summary>
	public override void OnBroadcastRecieved(BroadcastAction inAction, Vector3 vectorParam, List<Selectable> ignoreList, Selectable inDamageSource)
	{
		if (!dead && currentMacroState != MacroState.CATDEAD && currentMacroState != MacroState.ESCAPED) {
			if (inAction == BroadcastAction.LEVELFAILED) {
				sel_Flee();
			}
			if (inAction == BroadcastAction.LEVELPASSED) {
				sel_Flee();
			}
			if (inAction == BroadcastAction.OutlineActive) {
				sel_Outline();
			}
			if (inAction == BroadcastAction.SpotterActive && isBadGuy) {
				sel_Tag();
			}
			if (inAction == BroadcastAction.SpookyActive) {
				// Only trigger skeletons if outline hasn't auto-activated
				if (!autoActivatedOutline) {
					sel_SKELETON();
				}
			}
		}

		if (!dead) {
			// Because SilentAlert sets alerted before OnAction_Alerted broadcasts, later ALERT
			// broadcasts are ignored here, which stops alerts bouncing back and forth between
			// bipeds.
			if (!alerted && inAction == BroadcastAction.ALERT) {
				OnAction_Alerted(vectorParam, ignoreList, inDamageSource);
			}
			if (inAction == BroadcastAction.HEARDSOUND) {
				OnAction_HeardSound(vectorParam, ignoreList, inDamageSource);
			}
		} else if (inAction == BroadcastAction.enteringCinematicMode) {
			//Dead bipeds don't care about sounds or alerts
			sel_SOLIDIFY();
		}
    }

	/// <summary>
	/// While the game is paused, a dead biped's ragdoll motion is damped on each ragdoll tick.
	/// </summary>
	public override void RagdollTick()
	{
		if (dead && GameState.isPaused) {
			sel_DampenMotion();
		}
	}

    public override void Tick()
	{
		base.Tick();

		if (CameraManager.Instance != null && CameraManager.Instance.currentMode == CamMode.INTRO) {
			timeWhenSpawned = Time.unscaledTime;
		}

		// SetState is called here while the camera is ingame, so it is not deferred again; the
		// return keeps the biped idling until then.
		if (cachedStateWaiting) {
			if (CameraManager.Instance != null && CameraManager.Instance.currentMode == CamMode.INGAME) {
				cachedStateWaiting =false;
				SetState(cachedMacroState, cachedSubState, cachedStateOptions);
			}
			return;	//Don't do any more ticking this frame
		}

		// Looking at the biped fills taggingPercent at 4 per second (0.25 seconds to full) and
		// looking away drains it at 2 per second. Once full, or once the biped is wounded but
		// still alive, isTagged latches true and this block stops running.
		if (CameraManager.Instance != null && !isTagged) {
			BipedBase taggingTarget = CameraManager.Instance.cam_ingame.currentTaggingTarget;
			if (taggingTarget == this) {
				taggingPercent = Mathf.Clamp01(taggingPercent + Time.unscaledDeltaTime * 4);
				if (taggingPercent == 1) {
					isTagged = true;
				}
			} else {
				taggingPercent = Mathf.Clamp01(taggingPercent - Time.unscaledDeltaTime * 2f);
			}

			if (health < startHealth && health > 0) {
				isTagged =true;
				taggingPercent = 1;
			}
		}

		if (!addedHealthLabel && myPreviewType != PreviewType.previewOnly) {
			AddHealthLabel();
		}

		// Fires at most once per life via didTimedAlert, using the active camera's position as the
		// point of interest.
		if (autoAlertTime > 0f && !alerted && !didTimedAlert && Time.unscaledTime > timeWhenSpawned + autoAlertTime) {
			didTimedAlert =true;
			OnAction_Alerted(CameraManager.Instance.activeCamera.transform.position, null, null);
		}

		// The state timers also freeze during the intro, so the cover timeout cannot run out
		// before play starts.
		bool doTimeTick = true;
		if (CameraManager.Instance != null && CameraManager.Instance.currentMode == CamMode.INTRO) {
			doTimeTick =false;	//Don't tick if in CinematicMode
		}

		if (doTimeTick) {
			timeAtCurrentMacroState += Time.deltaTime;
			timeAtCurrentSubState += Time.deltaTime;
		}


		if (currentMacroState == MacroState.SHOOTING) {
			if (currentSubState == SubState.shooting_coverFire) {

				if (timeToStayInCover > -1 && timeAtCurrentSubState > timeToStayInCover) {
                    sel_Flee();
                }
                timeSinceLastPulledTrigger += Time.deltaTime * triggerRefilMultiplier;

				//Cast the refill chance into two halves, but trigger half way through the cycle
				// this means there's a chance of double trigger pulls
				// This is just a simple way of adding randomness into the firing frequency
				if (timeSinceLastPulledTrigger > 1.0f || (halfTimeRetrigger && timeSinceLastPulledTrigger > 0.4f)) {

					halfTimeRetrigger = false;
					if (Random.value > 0.7778f) {
						halfTimeRetrigger =true;
					}

                    timeSinceLastPulledTrigger = 0f;

					timesFired++;
					// The laser points forward only from the third trigger pull onward.
					if (timesFired > 2) {
						sel_laserForward();
					}

					RandomiseTriggerRefillMultiplier();

					// The sound and the first-shot alert need a muzzle flash; without one the
					// biped still counts shots and the camera and UI still flinch.
					if (myMuzzleFlash != null) {
						myMuzzleFlash.ShootRandom(1.5f);
                        SoundManager.Instance.PlaySound(SoundID.bullet_npc_quiet, transform.position);
						if (!didBroadcastAlertFirstTimeIShotMyWeapon) {	//If this BIPED has fired their weapon, we should broadcast an alert
							didBroadcastAlertFirstTimeIShotMyWeapon =true;
							SelectableManager.Instance.BroadcastSoundOrAlert(BroadcastAction.ALERT, -1f, Vector3.zero, null);
						}
                    }

					if (CameraManager.Instance != null) {
                        CameraManager.Instance.cam_ingame.sel_Flinch();
                        IngameUI.Instance.Flinch(this);
                    }

				}
			}
		}
    }

	public void sel_Tag()
	{
		isTagged = true;
	}

	public bool isTagged = false;

	public bool isRagdolled = false;
	public bool isSolidified =false;
	public float taggingPercent = 0;
	public float timeSinceLastPulledTrigger = 0;
	public bool halfTimeRetrigger = false;
	public int timesFired =0;

	/// <summary>
	/// Limps once health drops below 10% of startHealth, e.g. startHealth 100 limps below 10; used
	/// as the run mode for the flee walks in SetState.
	/// </summary>
	public RunMode runModeForHealth
	{
		get {
			return shouldLimp? RunMode.limp: RunMode.run;
		}
	}

	public bool shouldLimp {
		get {
			return health < startHealth*0.1f;
		}
	}

	public void sel_Flee()
	{
		SetState(MacroState.FLEE, SubState.flee_normal);
	}

	public override float GetGougingParticleSpeed()
	{
		return 0.1f;
	}

	/// <summary>
	/// Frames the head renderer's bounds centre when a parts manager is present.
	/// </summary>
	public override Vector3 cameraTargetPos
	{
		get {
			if (partsManager != null) {
				return partsManager.r_head.bounds.center;
			}

			return base.cameraTargetPos;
		}
	}

	/// <summary>
	/// Called when the current walk ends and picks the next state from the one that finished.
	/// Reaching cover starts cover fire, reaching the car fails the level, and any other flee ends
	/// as ESCAPED. An investigation walk leads to looking about, and a finished look leads to
	/// seeking cover or alerting.
	/// </summary>
	public void OnAction_PathComplete(string inReason = "unset")
	{
		if (dead) return;
		
		if (currentMacroState == MacroState.IDLE) {
			if (currentSubState == SubState.idle_walking_to_patrol_points) {
				//Get them to start patrolling
				SetState(MacroState.IDLE, SubState.idle_patrolPoints, StateOptions.startInIdleAnimation);
			} else {
				// Any other idle walk ending, such as reaching the exit in
				// idle_walktopointordefaultexit, alerts the biped toward the active camera.
				OnAction_Alerted(CameraManager.Instance.activeCamera.transform.position, null, null);
			}
		}
		else if (currentMacroState == MacroState.SHOOTING && currentSubState == SubState.shooting_seekingCover) {
			//we're now in cover, and ready for a shootout
			SetState(MacroState.SHOOTING, SubState.shooting_coverFire);
		}
		else if (currentMacroState == MacroState.FLEE) {
			if (currentSubState == SubState.flee_toCar) {
				SetState(MacroState.FLEE, SubState.flee_driving);
				LevelManager.Instance.InitLevelFailed(FailReason.targetEscaped);
			} else {
				// Entering ESCAPED makes SetState call OnAction_Escaped, which despawns the biped.
				SetState(MacroState.ESCAPED, SubState.escaped_complete);
			}
		}
		else if (currentMacroState == MacroState.INVESTIGATE) {
			if (currentSubState == SubState.investigate_walk) {
				SetState(MacroState.INVESTIGATE, SubState.investigate_look);
			} else
			if (currentSubState == SubState.investigate_look) {
				if (alerted) {
					sel_SeekCover();
				} else {
					OnAction_Alerted(CameraManager.Instance.activeCamera.transform.position, null, null);
			        
				}
			}
		}
	}

	/// <summary>
	/// Raises the flag and starts the camera's alert, without broadcasting or changing state.
	/// </summary>
	public void SilentAlert()
	{
		alerted = true;
		CameraManager.Instance.StartAlert();
	}

	/// <summary>
	/// Marks this biped alerted, passes the alert to others within broadcastRadius_Alert of the
	/// point of interest with the same ignore list and source, then applies alertAction.
	/// </summary>
	public void OnAction_Alerted(Vector3 inPointOfInterest, List<Selectable> ignoreList = null, Selectable damageSource = null, bool allowBroadcast = true)
	{
		if (dead) return;
		SilentAlert();

		if (broadcastRadius_Alert > 0 && allowBroadcast) {
			SelectableManager.Instance.BroadcastSoundOrAlert(BroadcastAction.ALERT, broadcastRadius_Alert, inPointOfInterest, ignoreList, damageSource);
		}

		// coverFireTimedFlee, alert and runToCar all end in SHOOTING with shooting_seekingCover;
		// the later timed flee comes from timeToStayInCover in Tick.
		if (alertAction == ResponseAction.coverFireTimedFlee)
		{
			sel_SeekCover();
		} else if (alertAction == ResponseAction.alert)
		{
			SetState(MacroState.SHOOTING, SubState.shooting_seekingCover);
		} else if (alertAction == ResponseAction.runToCar) {
			SetState(MacroState.SHOOTING, SubState.shooting_seekingCover);
		} else if (alertAction == ResponseAction.flee)
		{
			SetState(MacroState.FLEE, SubState.flee_normal);
		} else if (alertAction == ResponseAction.cower)
		{
			SetState(MacroState.FLEE, SubState.flee_Cower);
		} else if (alertAction == ResponseAction.investigate) {
			if (!alerted) {
				SetState(MacroState.INVESTIGATE, SubState.investigate_walk);
			}
		} else if (alertAction == ResponseAction.levelFailed) {
			//Do the end of level fail here
			LevelManager.Instance.InitLevelFailed(FailReason.targetWasAlerted);
		} else if (alertAction == ResponseAction.despawn) {
			sel_DESPAWN();
		}
	}

	/// <summary>
	/// Ignored once alerted. For investigate, a damage source with a cachedBiped counts as a
	/// gunshot and alerts at once, while other sounds send the biped to walk to the sound unless it
	/// is already investigating, so a second sound does not redirect it.
	/// </summary>
	public void OnAction_HeardSound(Vector3 inPointOfInterest, List<Selectable> ignoreList, Selectable damageSource)
	{
		if (dead) {
			return;
		}
		if (alerted) {
			return;
		}

		if (soundHeardAction == ResponseAction.coverFireTimedFlee)
		{
			OnAction_Alerted(inPointOfInterest, ignoreList, damageSource);
		} else if (soundHeardAction == ResponseAction.alert)
		{
			OnAction_Alerted(inPointOfInterest, ignoreList, damageSource);
		} else if (soundHeardAction == ResponseAction.cower)
		{
			SetState(MacroState.FLEE, SubState.flee_Cower);
		} else if (soundHeardAction == ResponseAction.despawn) {
			sel_DESPAWN();
		} else if (soundHeardAction == ResponseAction.despawnRespawn) {
			Debug.LogError("Despawn Respawn not supported on " + gameObject);
		} else if (soundHeardAction == ResponseAction.flee) {
			sel_Flee();
		} else
		if (soundHeardAction == ResponseAction.investigate) {
			//Check to see if the damageSource is a gunshot
			if (damageSource != null && damageSource.cachedBiped != null) {
				//Gunshot. Alert straight away
				if (!alerted) {
					OnAction_Alerted(inPointOfInterest, ignoreList, damageSource);
				}
			} else {
				//This was a sound
				if (!alerted && currentMacroState != MacroState.INVESTIGATE) {
					// Must be stored before SetState, since investigate_walk uses
					// lastPointOfInterest as its walk target.
					lastPointOfInterest = inPointOfInterest;
					SetState(MacroState.INVESTIGATE, SubState.investigate_walk);					
				}
			}
		} else if (soundHeardAction == ResponseAction.levelFailed) {
			//Do the end of level fail here
			LevelManager.Instance.InitLevelFailed(FailReason.targetWasAlerted);
        } else if (soundHeardAction == ResponseAction.runToCar) {
			lastPointOfInterest = inPointOfInterest;
			SetState(MacroState.FLEE, SubState.flee_toCar);					
		}
	}

	/// <summary>
	/// Records the escape with the level manager, level blob and timer UI, then despawns;
	/// despawnRespawn first asks the spawner for a replacement, and levelFailed fails the level
	/// first.
	/// </summary>
	public void OnAction_Escaped()
	{
        if (dead) {
            Debug.LogError("Dead escapee... ragdoll?" + gameObject);
            return;
        }

		LevelManager.Instance.RegisterEscapee(this);
		LevelBlob.Instance.RegisterEnemyEscapee(this);
		TimerUI.Instance.RegisterEnemyEscapee();

		if (escapedAction == ResponseAction.despawnRespawn) {
			sel_SpawnerClone();
			sel_DESPAWN();
		} else if (escapedAction == ResponseAction.levelFailed) {
			//Do the end of level fail here
			LevelManager.Instance.InitLevelFailed(FailReason.targetEscaped);
			sel_DESPAWN();
		} else {
			//Just plain despawn
			sel_DESPAWN();
		}
	}

	/// <summary>
	/// Reached from TakeDamageFromDamageSource on a non-lethal hit while not alerted; any
	/// gotShotAction other than alert or flee only plays the hit reaction.
	/// </summary>
	public void OnAction_GotShot(Vector3 inSourcePoint, Vector3 inTargPoint)
	{
		if (dead) return;
		SilentAlert();	//Note, this isn't the same line as Alerted.
		sel_laserForward();

		if (gotShotAction == ResponseAction.alert)
		{
			OnAction_Alerted(inTargPoint);
		}

		if (gotShotAction == ResponseAction.flee)
		{
			OnAction_Alerted(inTargPoint);
			// Overrides whatever state OnAction_Alerted picked from alertAction.
			SetState(MacroState.FLEE, SubState.flee_normal);
		}

		TakeHit();
	}

	[ContextMenu("Test TakeHit")]
	public void TakeHit() {
		if (!doingHit) {
			doingHit = true;
			StartCoroutine(ProcessHit());
		}
	}

	public bool doingHit = false;
	public AnimationCurve hitBlendCurve;

	/// <summary>
	/// Crossfades layer 2 to "hit_03" over 0.24 seconds, then sets that layer's weight from
	/// hitBlendCurve over 1.61 seconds of unscaled time, e.g. at 0.805 seconds the curve is sampled
	/// at 0.5. Unscaled time keeps the reaction at normal speed in slow motion.
	/// </summary>
	public IEnumerator ProcessHit() {
		float hitStartTime = Time.unscaledTime;
		float hitDuration = 1.61f;

		myAnimator.CrossFadeInFixedTime("hit_03", 0.24f, 2);

		float timePassed = Time.unscaledTime - hitStartTime;

		while (timePassed < hitDuration) {
			yield return new WaitForEndOfFrame();
			timePassed = Time.unscaledTime - hitStartTime;
			
			float normTimePassed = Mathf.Clamp01(timePassed / hitDuration);

			float blendValue =  hitBlendCurve.Evaluate(normTimePassed);
			myAnimator.SetLayerWeight(2, blendValue);
		}
		doingHit = false;
	}

	public void OnAction_Died()
	{
		// Only despawnRespawn is acted on here; other deathAction values leave the body in place.
		if (deathAction == ResponseAction.despawnRespawn) {
			sel_SpawnerClone();
		}
	}






	public bool autoActivatedOutline;
	public bool autoActivatedSpooky;

	/// <summary>
	/// A respawnDelay of -1 turns respawning off, and no respawn is requested once the level is won
	/// or lost.
	/// </summary>
	public void sel_SpawnerClone()
	{
		if (respawnDelay != -1 && mySpawner != null && CameraManager.Instance.currentMode != CamMode.WON && CameraManager.Instance.currentMode != CamMode.LOST) {
			mySpawner.Respawn(respawnDelay);
		}
	}

	public LevelBlob parentBlob;

	/// <summary>
	/// While the camera is in intro or unset mode, the request is cached and IDLE/idle_anim is
	/// applied instead. A pair failing the name-prefix check is logged and dropped with no change.
	/// Otherwise the previous state is recorded, each timer resets only if its level changed, every
	/// AI script is stopped, and the branch for the new state starts its scripts.
	/// </summary>
	public void SetState(MacroState inMacroState, SubState inSubState, StateOptions inStateOptions = StateOptions.none)
	{
		bool delayed = false;
		if (CameraManager.Instance != null) {
			if (CameraManager.Instance.currentMode == CamMode.INTRO) {
				delayed = true;
			}
			if (CameraManager.Instance.currentMode == CamMode.UNSET) {
				delayed = true;
			}
		}

		if (delayed) {
			cachedStateWaiting =true;
			cachedMacroState = inMacroState;
			cachedSubState = inSubState;
			cachedStateOptions = inStateOptions;
			// The substitute pair passes the prefix check below, so the biped idles now and Tick
			// applies the cached pair later.
			inMacroState = MacroState.IDLE;
			inSubState = SubState.idle_anim;
		}


		string inMacroStr = inMacroState.ToString().ToLowerInvariant();
		string inSubStr = inSubState.ToString().ToLowerInvariant();

		// Example: FLEE with flee_toCar gives "flee_tocar", which starts with "flee" and passes;
		// SHOOTING with idle_anim is rejected, leaving state, timers and AI scripts untouched.
		if (!inSubStr.StartsWith(inMacroStr)) {
			Debug.Log("State Missmatch - from " + currentMacroState + "/"+ currentSubState + " to "+ inMacroStr + "/"+ inSubStr);
			return;	//We mishmash, so we don't change state
		}

		lastMacroState = currentMacroState;
		lastSubState = currentSubState;
		currentMacroState = inMacroState;
		currentSubState = inSubState;

		if (currentMacroState != lastMacroState) {
			timeAtCurrentMacroState =0;
		}
		if (currentSubState != lastSubState) {
			timeAtCurrentSubState =0;
		}


		clearAIScripts();

		if (currentMacroState == MacroState.IDLE) {
			if (currentSubState == SubState.idle_anim) {
				clearAIScripts();
				sel_laserForward();

				// GetAIScript returns null when ai_scripts lacks that type, so every script a
				// state starts must be on the object; AutoFill collects them.
				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.interestingThings)
					.ManualStart(currentSubState.ToString());
				GetAIScript<AI_IdleAnim>()
					.ManualStart(currentSubState.ToString());
			}

			if (currentSubState == SubState.idle_patrolPoints) {
				//Start patrolling now
				clearAIScripts();
				sel_laserForward();


				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.interestingThings)
					.ManualStart(currentSubState.ToString());
				GetAIScript<AI_PatrolPoints>()
					.ManualStart(currentSubState.ToString(), inStateOptions == StateOptions.startInIdleAnimation);
			}
			if (currentSubState == SubState.idle_walking_to_patrol_points) {
				clearAIScripts();
				sel_laserForward();

				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.interestingThings)
					.ManualStart(currentSubState.ToString());

				
				// Random.Range with integers excludes the upper bound, so rndVal is a valid index
				// into the patrol point list.
				int rndVal = Random.Range(0, GetAIScript<AI_PatrolPoints>()
					.sourcePath.patrolPoints.Count);
				
				Vector3 targPoint = GetAIScript<AI_PatrolPoints>()
					.sourcePath.patrolPoints[rndVal].transform.position;

				GetAIScript<AI_WalkToPoint>()
					.SetTargetPosition(targPoint)
					.SetRunMode(RunMode.walk)
					.ManualStart(currentSubState.ToString());
			}

			if (currentSubState == SubState.idle_walktopointordefaultexit) {
				//Make the BIPED walk to the next point at a slow walkspeed 
				clearAIScripts();
				sel_laserForward();


				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.interestingThings)
					.ManualStart(currentSubState.ToString());
				
				//If we've got a specific point to go to, then set that

				if (GetAIScript<AI_PatrolPoints>().patrolPoints != null && GetAIScript<AI_PatrolPoints>().patrolPoints.Count > 0) {
					Vector3 targPoint = GetAIScript<AI_PatrolPoints>()
						.sourcePath.patrolPoints[0].transform.position;//We should be able to access the firstmost patrol point

					GetAIScript<AI_WalkToPoint>()
						.SetTargetPosition(targPoint)
						.SetRunMode(RunMode.walk)
						.ManualStart(currentSubState.ToString());	//Diagnostics


				} else {
					//Otherwise, walk to the exit point
					GetAIScript<AI_WalkToPoint>()
					.SetTargetPosition(myExitPoint.transform.position)
					.SetRunMode(RunMode.walk)
					.ManualStart(currentSubState.ToString());
				}
			}
		}
		if (currentMacroState == MacroState.INVESTIGATE) {
			if (currentSubState == SubState.investigate_walk) {
				clearAIScripts();
				sel_laserForward();


				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.interestingThings)
					.ManualStart(currentSubState.ToString());
				GetAIScript<AI_WalkToPoint>()
					.SetTargetPosition(lastPointOfInterest)
					.SetRunMode(RunMode.walk)
					.ManualStart(currentSubState.ToString());
			} else
			if (currentSubState == SubState.investigate_look) {
				clearAIScripts();
				sel_laserForward();


				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.random)
					.ManualStart(currentSubState.ToString());
				// Looking about starts by facing one unit straight ahead.
				GetAIScript<AI_LookingAbout>()
					.SetTarget(transform.position + transform.forward)	//Look forward first
					.ManualStart(currentSubState.ToString());
			}
		}
		if (currentMacroState == MacroState.SHOOTING) {
			if (currentSubState == SubState.shooting_seekingCover) {
				// The old spot is released before searching so this biped can claim it again.
				if (lastCoverPoint != null) {
					lastCoverPoint.UnClaim(this);
				}

                // With overrides off, claimed spots are skipped; with them on, the nearest spot is
                // taken even if claimed. If none is found the walk target is the biped's own
                // position.
                lastCoverPoint = CoverManager.Instance.FindNearestCoverPoint(this, myCoverGroup, !overrideClaimedCoverSpots, overrideClaimedCoverSpots);
				if (overrideClaimedCoverSpots && lastCoverPoint == null) {
					Debug.LogError("Soldier " + gameObject + " couldn't find a cover point even with overrides.");
				}
				if (lastCoverPoint != null){
					lastCoverPoint.Claim(this);
				} else {
					Debug.LogError("lastCoverPoint is null "+ myCoverGroup);
				}
				clearAIScripts();

				//Force disable the laser
				sel_DisableLaser();

				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.interestingThings)
					.ManualStart(currentSubState.ToString());
				GetAIScript<AI_WalkToPoint>()
					.SetTargetPosition(lastCoverPoint != null ? lastCoverPoint.transform.position : transform.position)
					.SetRunMode(RunMode.run)
					.ManualStart(currentSubState.ToString()+"_explicit");
			}
			if (currentSubState == SubState.shooting_coverFire) {
				// Crouching comes from the claimed cover point; with no cover point the biped
				// fires standing.
				bool doCrouchWhileShooting = lastCoverPoint != null && lastCoverPoint.crouchWhileShooting;
				clearAIScripts();
				GetAIScript<AI_HeadLookController>()
					.SetCurrentTarget(AI_HeadLookController.HeadLookMode.player)
					.ManualStart(currentSubState.ToString());
				GetAIScript<AI_Targeting>()
					.SetTarget(CameraManager.Instance.myCamera.transform)
					.SetCrouch(doCrouchWhileShooting)
					.ManualStart(currentSubState.ToString());
			}
		}
		// Every flee sub state frees the cover spot; flee_Cower and others with no branch below
		// start no scripts, so the biped stands still with all AI stopped.
		if (currentMacroState == MacroState.FLEE) {
			if (lastCoverPoint != null) {
				lastCoverPoint.UnClaim(this);
			}

			if (currentSubState == SubState.flee_normal) {
				GetAIScript<AI_WalkToPoint>()
					.SetTargetPosition(myExitPoint.transform.position)
					.SetRunMode(runModeForHealth)
					.ManualStart(currentSubState.ToString());
			}
			if (currentSubState == SubState.flee_toCar) {
				GetAIScript<AI_WalkToPoint>()
					.SetTargetPosition(myCar.transform.position)
					.SetRunMode(runModeForHealth)
					.ManualStart(currentSubState.ToString());
			}
		}
		// Stops ticking and ragdolls the body. If the biped was walking, running or fleeing, the
		// ragdoll gets a vector of twice the nav agent speed along its facing, e.g. speed 3.5
		// gives length 7.
		if (currentMacroState == MacroState.CATDEAD && currentSubState == SubState.catdead_ragdoll) {
            SelectableManager.Instance.OMGNoMoreTicks(this);
			//I'm dead. Let's ignore everything and go ragdoll
			//stop targeting the player and moving with the nav mesh agent
            clearAIScripts();

            sel_RAGDOLL();

            if (lastSubState == SubState.idle_walktopointordefaultexit ||
                lastSubState == SubState.shooting_seekingCover ||
                lastSubState == SubState.investigate_walk ||
                lastMacroState == MacroState.FLEE) {
                ragdoll.ApplySpreadDamageFromNavMeshAgent(navAgent.speed * transform.forward*2);
            }
        }

		// Repeat escapes are logged; OnAction_Escaped then handles despawning and any respawn.
		if (currentMacroState == MacroState.ESCAPED) {
			
			if (hasEscaped) {
				Debug.LogError(gameObject + " has escaped two or more times ");
			}

			hasEscaped =true;
			if (LevelManager.Instance != null) {
				LevelManager.Instance.RegisterEscapee(this);
			}
			OnAction_Escaped();
		}
	}


	/// <summary>
	/// Collects the animator, ragdoll, nav agent and AI scripts from this GameObject and points
	/// each script back to this biped; the list follows component order, which decides what
	/// GetAIScript returns when several scripts match a type.
	/// </summary>
	public override void AutoFill()
	{
		base.AutoFill();
		myAnimator = GetComponent<Animator>();
		ragdoll = GetComponent<BipedRagdoll>();
		navAgent = GetComponent<NavMeshAgent>();

		AIBase[] inComponents = GetComponents<AIBase>();
		ai_scripts = inComponents.ToList();
		foreach (var script in inComponents) {
			script.bipedScript = this;
		}
	}

	/// <summary>
	/// No ticking while the bullet camera is active or once the ragdoll has taken over.
	/// </summary>
	public override bool shouldTick
	{
		get {
			if (CameraManager.Instance != null && CameraManager.Instance.currentMode == CamMode.BULLET) {
				return false;
			}
			if (ragdoll != null && ragdoll.isRagdolled) {
				return false;
			}
			return base.shouldTick;
		}
	}

	/// <summary>
	/// Stops and disables every AI script, then switches off the laser and wobbler.
	/// </summary>
	public void clearAIScripts()
	{
		foreach (var script in ai_scripts) {
			script.ManualStop();
			script.enabled =false;
		}
		sel_DisableLaser();
	}

	/// <summary>
	/// Returns the first script in ai_scripts that is a T, or null, scanning the list on each call.
	/// </summary>
	public T GetAIScript<T>() where T : class
	{
		foreach (var script in ai_scripts) {
			if (script is T) {
                return script as T;
            }
		}
		return null;
	}

	public override void PrepareToBeSlowmotionTarget()
	{
		base.PrepareToBeSlowmotionTarget();
		if (partsManager != null) {
			partsManager.UpdateSkin(true, true);
		}
	}

	/// <summary>
	/// The animator runs only while unpaused and not ragdolled, so animation never fights the
	/// ragdoll physics.
	/// </summary>
	public override void setPausedState(bool inState)
	{
		base.setPausedState(inState);

		bool newAnimState = !paused;

		if (ragdoll != null && ragdoll.isRagdolled) {
			newAnimState = false;
		}

		myAnimator.enabled = newAnimState;
	}

		#region PUBLIC SELECTORS

	public void sel_ForceIdle()
	{
		SetState(MacroState.IDLE, SubState.idle_anim, StateOptions.FORCEINIT);
	}

	/// <summary>
	/// Toggles, so calling twice restores the previous setting.
	/// </summary>
	public void sel_Killshot()
	{
		if (partsManager != null) {
			partsManager.killshotEnabled = !partsManager.killshotEnabled;
		}
	}

	public void sel_Outline()
	{
		if (partsManager != null) {
			partsManager.outlineEnabled = true;
		}
	}

	public void sel_SKELETON()
	{
		partsManager.ViewSkeleton();
	}

	public void sel_SKIN()
	{
		partsManager.HideSkeleton();
	}

	/// <summary>
	/// Starts targeting directly without SetState, so the state fields and timers keep their old
	/// values.
	/// </summary>
	public void sel_TARGETING()
	{
		clearAIScripts();
		GetAIScript<AI_HeadLookController>()
			.ManualStart(currentSubState.ToString());
		
		GetAIScript<AI_Targeting>()
			.SetTarget(CameraManager.Instance.myCamera.transform)
			.ManualStart(currentSubState.ToString());
	}

	public void sel_PATROL()
	{
		SetState(MacroState.IDLE, SubState.idle_patrolPoints, StateOptions.none);
	}

	public void sel_WalkPoint()
	{
		SetState(MacroState.IDLE, SubState.idle_walktopointordefaultexit);
	}
	
	public void sel_WalkPointRND()
	{
		SetState(MacroState.IDLE, SubState.idle_walktopointordefaultexit, StateOptions.randomiseLocation);
	}

	/// <summary>
	/// The laser selectors differ only in laser mode; LaserTarget is the only one that turns the
	/// wobbler on.
	/// </summary>
	public void sel_DisableLaser() {
		if (laser) {
			laser.LaserDisable();
		}

		if (myWobbler) {
			myWobbler.enabled = false;
		}
	}

	public void sel_laserForward() {
		if (laser) {
			laser.LaserForward();
		}

		if (myWobbler) {
			myWobbler.enabled = false;
		}
	}

	public void sel_LaserRayTrace() {
		if (laser) {
			laser.LaserRayTrace();
		}

		if (myWobbler) {
			myWobbler.enabled = false;
		}
	}

	public void LaserTarget(Vector3 inTarget) {
		if (laser) {
			laser.LaserTarget(inTarget, true);
		}
		//Enable wobbler
		if (myWobbler) {
			myWobbler.enabled = true;
		}
	}

	#endregion

	/// <summary>
	/// Preview-only bipeds never ask for ticks; disabling any biped removes it from ticking.
	/// </summary>
	public void OnEnable() {
		if (myPreviewType != PreviewType.previewOnly) {
			SelectableManager.Instance.RequestTicks(this);
		}
	}

	public void OnDisable() {
		SelectableManager.Instance.OMGNoMoreTicks(this);
	}

	/// <summary>
	/// Frees the claimed cover spot so other bipeds can use it.
	/// </summary>
	public override void sel_DESPAWN()
	{
		base.sel_DESPAWN();
		if (lastCoverPoint != null) {
			lastCoverPoint.UnClaim(this);
		}
	}

	/// <summary>
	/// After the base death, the biped enters the ragdoll state, may request a respawn, frees its
	/// cover spot, and, for bad guys, records the death with the level manager, level blob and
	/// timer UI.
	/// </summary>
	public override void sel_Die() {
		base.sel_Die();

		SoundManager.Instance.PlaySound(SoundID.npc_die);
		SetState(MacroState.CATDEAD, SubState.catdead_ragdoll);

		OnAction_Died();

		if (lastCoverPoint != null) {
			lastCoverPoint.UnClaim(this);
		}

			if (isBadGuy) {
				LevelManager.Instance.RegisterEnemyDeath(this);
				LevelBlob.Instance.RegisterEnemyDeath(this);
				TimerUI.Instance.RegisterEnemyDeath();
			}
	}

	/// <summary>
	/// Appends "_SOLID" only once, since the IndexOf check skips names that already contain it.
	/// </summary>
	public void sel_SOLIDIFY()
	{
		isSolidified = true;
		if (name.IndexOf("SOLID") == -1) {
			name += "_SOLID";
		}
		
		if (ragdoll) {
			ragdoll.Solidify();
		}
	}
	

	public void sel_DampenMotion()
	{
		isSolidified = true;
		if (ragdoll ) {
			ragdoll.DampenMotion();
		}
	}	
	/// <summary>
	/// Guarded against ragdolling twice; registers the ragdoll with the manager, stops AI, switches
	/// the body to physics and turns off outline and killshot highlights.
	/// </summary>
	public void sel_RAGDOLL() {
		if (isRagdolled) {
			Debug.LogError(this + " is already ragdolled!");
			return;
		}
		isRagdolled = true;
		SelectableManager.Instance.RegisterRagdoll(this);
		clearAIScripts();
		if (ragdoll != null) {
			ragdoll.DoRagdoll();
		}

		if (partsManager != null) {
			partsManager.UpdatePartsOffScreen(true);
		}
		if (partsManager != null) {
			partsManager.outlineEnabled = false;
		}

		if (partsManager != null) {
			partsManager.killshotEnabled =false;
		}
    }

	/// <summary>
	/// Undoes the registration and physics from sel_RAGDOLL; outline and killshot settings are left
	/// as they are.
	/// </summary>
	public void unRagdoll()
	{
		isRagdolled = false;
		SelectableManager.Instance.UnRegisterRagdoll(this);
		if (ragdoll != null) {
			ragdoll.UnRagdoll();
		}
		if (partsManager != null) {
			partsManager.UpdatePartsOffScreen(false);
		}
	}

	/// <summary>
	/// Resets AI, per-life flags and spawn time, resumes ticking (entering CATDEAD had stopped it),
	/// and restores the animated body if it was ragdolled.
	/// </summary>
	public override void sel_RESPAWN()
	{
		base.sel_RESPAWN();
		clearAIScripts();

		SetInitialSpawnFlags();

		timeWhenSpawned = Time.unscaledTime;
		SelectableManager.Instance.RequestTicks(this);

		if (isRagdolled) {
			unRagdoll();
		}

		if (partsManager != null) {
			partsManager.UpdatePartsOffScreen(false);
		}

	}

	public void sel_SeekCover()
	{
		//init
		SetState(MacroState.SHOOTING, SubState.shooting_seekingCover);
	}

	/// <summary>
	/// Damage is applied by the base first, and the reaction depends on whether it killed. On the
	/// first lethal hit, bad guys add a bullet or explosive kill, a runner if lastMacroState is
	/// FLEE, a headshot, and a silent kill if no alert had started.
	/// </summary>
	public override float TakeDamageFromDamageSource(DamageTaker inDamageTakerSource, Vector3 inSourcePoint, Vector3 inTargPoint, bool isHeadshot)
	{
    
		var inDamage =	base.TakeDamageFromDamageSource(inDamageTakerSource, inSourcePoint, inTargPoint, isHeadshot);

		if (dead) {
			if (!didApplyDeathEffects) {
				didApplyDeathEffects =true;

				//Apply the injury stuff
				if (ragdoll) {
					ragdoll.ApplyNormalisedDamage(inDamageTakerSource);
				}

				if (isBadGuy) {
					if (inDamageTakerSource.myDamageType == DamageType.bullet) {
						Stats.Instance.AddKill();
					}
					if (inDamageTakerSource.myDamageType == DamageType.explosion) {
						Stats.Instance.AddExplosiveKill();
					}
					
					if (lastMacroState == MacroState.FLEE) {
						Stats.Instance.AddRunner();
					}
					
					if (isHeadshot) {
						Stats.Instance.AddHeadshot();
					}
					
					if (!CameraManager.Instance.hasAlertStarted) {
						Stats.Instance.AddSilent();
					}
				}
				
			}
		} else {
			// Only a non-lethal hit on an unalerted biped triggers the got-shot reaction; once
			// alerted, further hits change nothing here, including the hit animation.
			if (!alerted) {
					OnAction_GotShot(inSourcePoint, inTargPoint);
			}
		}

		return inDamage;
	}

	public override void EnableRayTraceColliders(bool inState)
	{
		base.EnableRayTraceColliders(inState);
		// A dead biped's ragdoll colliders are left unchanged.
		if (!dead && ragdoll != null) {
			ragdoll.EnableRayTraceColliders(inState);
		}
	}
}

/*
 * Instantiates a BipedBase from sourcePrefab and copies this spawner's inspector settings onto it:
 * health, response actions, patrol path, cover and exit groups, weapon, body parts and initial
 * state. The spawner hides its own markers and, once bootstrapping has finished, spawns in Awake,
 * then switches itself off. Respawn turns it back on to run a coroutine that waits in real time,
 * holds through a pause and aborts on win or failure. Destroying the spawner also destroys every
 * soldier it tracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoldierSpawner : MonoBehaviour {

	[Header("Public Members")]
	public string 							soldierName = string.Empty;
	public List<GameObject>	 				altSpawnPoints = new List<GameObject>();

	public bool								isBadGuy = true;
	public float							health = 100;

	public bool 							useLevelDefaultParts = true;
	public GameObject						sourcePrefab;

	public PreviewType						myPreviewType = PreviewType.notPreview;
	public PartChoserArray					partsChoser;

	public BipedBase.MacroState				defaultMacroState;
	public BipedBase.SubState				defaultSubState;

	[Header("Response Actions")]

	public BipedBase.ResponseAction			gotShotAction = BipedBase.ResponseAction.alert;
	public BipedBase.ResponseAction			bodyFoundAction;
	public BipedBase.ResponseAction			soundHeardAction = BipedBase.ResponseAction.investigate;
	public BipedBase.ResponseAction			escapedAction = BipedBase.ResponseAction.despawnRespawn;
	public BipedBase.ResponseAction			alertAction;
	public BipedBase.ResponseAction			deathAction = BipedBase.ResponseAction.despawnRespawn;

	public float							autoAlertTime = 8f;

	public float							broadcastRadius_Alert = 16;
	public float							broadcastRadius_Sound = 8;

	public bool								failOnFlee = false;
	public bool								failOnDamage = false;

	public bool								canSpawnAlerted;

	public float							timeToStayInCover = 5f;

	public float							respawnDelay = 1f;

	public bool								overrideClaimedCoverSpots = false;

	public bool								alwaysGotoNearestExitPoint = true;
	public bool								alwaysClaimClosestPath = false;
	
	public ExitGroup						myExitGroup = ExitGroup.none;

	public NPCWeaponTypes					myNPCWeaponType = NPCWeaponTypes.weap_Ak47;
	public CoverGroup						myCoverGroup = CoverGroup.blue;
	public PatrolGroup						myPatrolGroup = PatrolGroup.blue;

	[Header("Debug (Readonly)")]

	public List<BipedBase>					spawnedSoldiers = new List<BipedBase> ();
	/// <summary>
	/// Fallback names, picked round-robin from the shared counter when soldierName is empty.
	/// </summary>
	public string[]							soldierNames = new string[] {"harry","george","jimmy","simon","faizel","laquisha","billybob","jimmyjoe","salsaman"};

	public static bool						isLoadingCharacter;


	/// <summary>
	/// Part indices handed to SetPartsArray in the order ammo, hands, body, head, pants, shoes.
	/// </summary>
	[Serializable]
	public class PartChoserArray
	{
		public int 			ammo 		= -1;
		public int			hands 	 	= -1;
		public int			body  		= -1;
		public int			head 		= -1;
		public int			pants 		= -1;
		public int			shoes 		= -1;
	}

	/// <summary>
	/// Static, so the counter is shared by all spawners and keeps rising across spawns.
	/// </summary>
	public static int currentSoldier = 0;


	/// <summary>
	/// Preview spawners use the preview type's name. A set soldierName gets the counter appended,
	/// so a counter of 3 gives soldierName followed by 3. Otherwise the counter picks from
	/// soldierNames modulo its length, so 10 picks index 1.
	/// </summary>
	public string GenerateSoldierName(){

		if (myPreviewType != PreviewType.notPreview) {
			return myPreviewType.ToString ();
		}

		if (!string.IsNullOrEmpty (soldierName)) {
			return (soldierName + (currentSoldier++).ToString());

		}

		var pickedName = soldierNames [currentSoldier % soldierNames.Length];
		currentSoldier++;
		return (pickedName);

	}


	// need this to prewarm....
	public void Awake(){

		// The spawner's own object joins the candidate points, and every listed object must carry
		// a Renderer for its marker to be hidden.
		altSpawnPoints.Add (this.gameObject);
		foreach (var s in altSpawnPoints) {
			s.GetComponent<Renderer> ().enabled = false;
		}

		// If bootstrapping has not finished, SpawnWhenReady has to be called later.
		if (Bootstrap.BootstrapFinished) {
			SpawnWhenReady ();
		}
	}

	public void SpawnWhenReady(){
		PerformSpawn ();
		gameObject.SetActive (false);
		return;
	}

	public void OnDestroy(){
		for (int i = spawnedSoldiers.Count - 1; i >= 0; i--) {
			if (spawnedSoldiers[i] != null) {
				spawnedSoldiers[i].gameObject.SetActive (false);
				Destroy(spawnedSoldiers[i].gameObject);
			}
			spawnedSoldiers.RemoveAt (i);
		}
	}


	/// <summary>
	/// The object is activated first because Unity cannot start a coroutine on an inactive
	/// GameObject.
	/// </summary>
	public void Respawn(float inDelay){
		gameObject.SetActive (true);
		StartCoroutine (RespawnDelay (inDelay));
		return;
	}

	public IEnumerator RespawnDelay(float inDelay){

		// Real time, so the delay is not stretched by a changed time scale.
		yield return new WaitForSecondsRealtime (inDelay);

		while (GameState.isPaused) {
			yield return new WaitForEndOfFrame ();
		}

		if (GameState.isWonOrFailed) {
			gameObject.SetActive (false);
			yield break;
		}

		PerformSpawn ();
	}

	public void PerformSpawn(){
		// Static flag that stays true only while this method configures the new character.
		isLoadingCharacter = true;

		gameObject.SetActive (false);

		var newChar = GameObject.Instantiate (sourcePrefab, transform);
		newChar.name = sourcePrefab.name + "_" + GenerateSoldierName ();

		var ai = newChar.GetComponent<BipedBase> ();

		ai.parentBlob = LevelBlob.Instance;

		var defaultHealth = LevelManager.Instance.DefaultBipedHealth (LevelBlob.Instance);
		ai.startHealth = defaultHealth;
		ai.health = defaultHealth;

		ai.isBadGuy = isBadGuy;

		ai.myPreviewType = myPreviewType;

		var spawnPoint = transform;
		// The list already holds the spawner itself, so a count above one means real alternatives,
		// and the spawner stays one of the random candidates.
		if (altSpawnPoints.Count > 1) {
			spawnPoint = altSpawnPoints [UnityEngine.Random.Range (0, altSpawnPoints.Count)].transform;
		}

		// move them to the right spot.

		newChar.transform.parent = null;
		newChar.transform.position = spawnPoint.position;
		// The character has no parent at this point, so the spawn point's local angles become its
		// world rotation.
		newChar.transform.localEulerAngles = spawnPoint.localEulerAngles;


		if (myPatrolGroup != PatrolGroup.none) {
			var points = ai.GetComponent<AI_PatrolPoints> ();
			if (points != null) {
				// The closest path is claimed first when asked for; a random path in the group
				// fills any path still unset.
				if (alwaysClaimClosestPath) {
					points.sourcePath = PathManager.Instance.ClosestPatrolPathForGroup (myPatrolGroup, gameObject, this);
				}

				if (points.sourcePath == null) {
					points.sourcePath = PathManager.Instance.RandomPatrolPathForGroup (myPatrolGroup, ai.gameObject, this);
				}
				
			}
		}
		ai.myCoverGroup = myCoverGroup;

		// set emergency exit pts....
		if (myExitGroup != ExitGroup.none) {
			if (alwaysGotoNearestExitPoint) {
				// Nearest is measured from the spawner's position, not from the chosen spawn
				// point.
				ai.myExitPoint = ExitManager.Instance.NearestExitPointForGroup (transform.position, myExitGroup);
			} else {
				ai.myExitPoint = ExitManager.Instance.RandomExitPointForGroup (myExitGroup);
			}
		}

		ai.failOnFlee = this.failOnFlee;
		ai.failOnDamage = this.failOnDamage;

		ai.autoAlertTime = autoAlertTime;

		ai.timeToStayInCover = timeToStayInCover;

		ai.respawnDelay = respawnDelay;

		ai.overrideClaimedCoverSpots = overrideClaimedCoverSpots;

		// Actions on Assault Mode
		ai.gotShotAction = gotShotAction;
		ai.soundHeardAction = soundHeardAction;
		ai.bodyFoundAction = bodyFoundAction;
		ai.escapedAction = escapedAction;
		ai.alertAction = alertAction;
		ai.deathAction = deathAction;

		ai.mySpawner = this;

		ai.myWeaponType = myNPCWeaponType;
		
		ai.SpawnMyWeapon ();

		// The level's default outfit wins unless useLevelDefaultParts is cleared, in which case
		// partsChoser is used.
		var partArray = useLevelDefaultParts ? LevelBlob.Instance.defaultSoldierSetup : partsChoser;

		ai.partsManager.SetPartsArray (partArray.ammo, partArray.hands, partArray.body, partArray.head, partArray.pants, partArray.shoes);

		ai.gameObject.SetActive (true);
		ai.broadcastRadius_Alert = broadcastRadius_Alert;
		ai.broadcastRadius_Sound = broadcastRadius_Sound;


		// follow on = immediately attack!
		if (canSpawnAlerted && CameraManager.Instance.hasAlertStarted) {
			ai.SilentAlert();
			ai.OnAction_Alerted (CameraManager.Instance.activeCamera.transform.position, null, null, false);

		} else {
			ai.SetState (defaultMacroState, defaultSubState, BipedBase.StateOptions.FORCEINIT);

		}



		// Tracked so OnDestroy can remove the soldier together with the spawner.
		spawnedSoldiers.Add (ai);

		isLoadingCharacter = false;
	}

}

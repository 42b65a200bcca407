/*
 * Keeps a single shared registry of Selectable objects and drives them each frame. Register sorts
 * an object into the complete, selectable and damage-taker lists, while RequestTicks and
 * RegisterRagdoll opt it into the Tick and RagdollTick loops that Update runs. Destroyed entries
 * are pruned lazily: registering or disengaging sets checkIntegrityNextFrame, and the next Update
 * or any selection step runs CheckIntegrity before the lists are indexed. A selection index steps
 * through selectableList, caches the selected object's sel_ command names and keeps a preview
 * camera framed on it, while query methods scan the lists for targeting, splash damage and
 * broadcasts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Reflection;



public class SelectableManager : MonoBehaviour {

	

	[Header("Public Members")]

	public float defaultZoom = 2.0f;


	[Header("Debug (Readonly")]


	public int						selectionIndex = -1;
	public List<Selectable> 		completeList = new List<Selectable>();
	public List<Selectable> 		selectableList = new List<Selectable> ();
	public List<DamageTaker> 		damageTakerList = new List<DamageTaker>();

	public Selectable 				current;
	public List<Selectable>			tickList = new List<Selectable>();
	public List<Selectable>			ragdollList = new List<Selectable>();
	public List<string>				commandList = new List<string>();

	public Camera					myCam;
	public float					additionalZoom;

	public bool						checkIntegrityNextFrame;

	public static SelectableManager Instance;

	// Use this for initialization

	public void Awake () {
		// The first instance to wake becomes Instance; any later one switches its own GameObject
		// off, so only one manager stays active.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			gameObject.SetActive (false);
		}
	}

	public void Register(Selectable inSelectable){

		if (!completeList.Contains (inSelectable)) {
			completeList.Add (inSelectable);
		}

		// An object with allowSelection false is still tracked in completeList but can never be
		// reached by NextSelection or PreviousSelection.
		if (inSelectable.allowSelection && !selectableList.Contains (inSelectable)) {
			selectableList.Add (inSelectable);
		}

		// This add has no Contains check, so registering the same DamageTaker twice puts it in
		// damageTakerList twice.
		if (inSelectable is DamageTaker) {
			damageTakerList.Add (inSelectable as DamageTaker);
		}

		// Deferred so that many registrations in one frame cost only one pruning pass.
		checkIntegrityNextFrame = true;

	}

	public void  RequestTicks(Selectable inSelectable){
		if (!tickList.Contains (inSelectable)) {
			tickList.Add (inSelectable);
		}
	}

	public void OMGNoMoreTicks(Selectable inSelectable){
		if (tickList.Contains (inSelectable)) {
			tickList.Remove (inSelectable);
		}

	}




	public void RegisterRagdoll(Selectable inSelectable){
		if (!ragdollList.Contains (inSelectable)) {
			ragdollList.Add (inSelectable);
		}
	}

	public void UnRegisterRagdoll(Selectable inSelectable){
		if (ragdollList.Contains (inSelectable)) {
			ragdollList.Remove (inSelectable);
		}

	}

	// Update is called once per frame
	void Update () {

		if (checkIntegrityNextFrame) {
			CheckIntegrity ();
		}

		// Walks backward so RemoveAt on a destroyed entry does not shift entries still to be
		// visited; a Tick that removes its own entry also leaves lower indices intact.
		for (int i = tickList.Count - 1; i >= 0; i--) {
			if (tickList [i] != null) {
				tickList [i].Tick ();
			} else {
				tickList.RemoveAt (i);
			}
		}



		for (int i = ragdollList.Count - 1; i >= 0; i--) {
			if (ragdollList [i] != null) {
				ragdollList [i].RagdollTick ();
			} else {
				ragdollList.RemoveAt (i);
			}
		}

		// Runs after the ticks so that a selected object destroyed during them is deselected
		// before the camera tries to follow it.
		NullTest ();

		if (myCam) {
			if (current) {
				if (!myCam.gameObject.activeSelf) {
					myCam.gameObject.SetActive (true);

				}

				TargetCamera ();
			} else {
				if (myCam.gameObject.activeSelf) {
					myCam.gameObject.SetActive (false);

				}
			}
		}

	
	}

	/// <summary>
	/// Viewport rects are normalized, so true gives a panel 60% wide and tall starting 40% across
	/// the bottom, and false gives a 30% panel in the bottom-right corner.
	/// </summary>
	public void SetLargeCam(bool inVal){

		if (inVal) {
			myCam.rect = new Rect (0.4f,0, 0.6f,0.6f);

		} else {
			myCam.rect = new Rect (0.7f,0, 0.3f,0.3f);

		}


	}

	/// <summary>
	/// Rebuilds commandList through reflection from the selected object's void instance methods
	/// whose names start with sel_, which includes inherited public ones such as
	/// SoldierBase.sel_XRAY; with nothing selected the list stays empty.
	/// </summary>
	public void CacheCommands(){
		
		commandList = new List<string> ();
		if (current == null) {
			return;
		}
		
		// List all the commands...
		MethodInfo[] methods = current.GetType().GetMethods( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance); // declare the methods
		foreach(MethodInfo mi in methods) { // iterate method info of the current class
			if (mi.ReturnType == typeof(void)) {
				string methodName = (mi.Name);
				if (!methodName.StartsWith ("sel_")) {
					continue;
				}
				commandList.Add (methodName);
			}
		}

	}
	/// <summary>
	/// Places the camera one unit in front of, 1.5 up and one to the left of the target, aims at a
	/// point 1.5 above it, then backs off along the view by defaultZoom plus additionalZoom; with
	/// the default 2 and two ZoomIn calls the pull-back is 1.
	/// </summary>
	public void TargetCamera(){
		if (myCam == null) {
			return;
		}
		float zoom = defaultZoom + additionalZoom;
		myCam.transform.position = current.transform.position + current.transform.forward + current.transform.up * 1.5f + current.transform.right * -1f;
		myCam.transform.LookAt (current.transform.position + current.transform.up * 1.5f);
		myCam.transform.position -= myCam.transform.forward * zoom;
	}

	public void ZoomIn(){
		additionalZoom -= 0.5f;
	}

	public void ZoomOut(){
		additionalZoom += 0.5f;
	}

	/// <summary>
	/// Clears the flag and drops destroyed entries from the three registration lists; the tick and
	/// ragdoll lists are pruned inside Update instead.
	/// </summary>
	public void CheckIntegrity(){
		checkIntegrityNextFrame = false;

		for (int i = completeList.Count - 1; i >= 0; i--) {
			if (completeList [i] == null) {
				completeList.RemoveAt (i);
			}
		}

		for (int i = selectableList.Count - 1; i >= 0; i--) {
			if (selectableList [i] == null) {
				selectableList.RemoveAt (i);
			}
		}

		for (int i = damageTakerList.Count - 1; i >= 0; i--) {
			if (damageTakerList [i] == null) {
				damageTakerList.RemoveAt (i);
			}
		}
	}


	public void NullTest(){

		
		// An index above -1 means a selection is active, so a destroyed current object resets the
		// selection state.
		if (selectionIndex > -1 && current == null) {
			Disengage ();
		}

	}

	public void Disengage(){
		selectionIndex = -1;
		current = null;
		checkIntegrityNextFrame = true;
		if (myCam != null) {
			myCam.gameObject.SetActive (false);
		}
	}

	public void NextSelection(){
		
		// Pruning first keeps the index aligned with live entries. Past the last entry it
		// disengages back to -1, so with three selectables the index runs 0, 1, 2, none, then 0
		// again.
		CheckIntegrity ();
		selectionIndex++;
		if (selectionIndex >= selectableList.Count) {
			Disengage ();
			return;
		}

		current = selectableList [selectionIndex];
		CacheCommands ();
	}

	public void PreviousSelection(){

		CheckIntegrity ();
		// From -1 this reaches -2 and disengages again, so the last entry cannot be reached
		// backward from an empty selection.
		selectionIndex--;
		if (selectionIndex < 0) {
			Disengage ();
			return;
		}

		current = selectableList [selectionIndex];
		CacheCommands ();
	}


	/// <summary>
	/// Proxies are destroyed first so they are not respawned; DespawnProxies also prunes nulls
	/// before sel_RESPAWN is called on every remaining entry.
	/// </summary>
	public void ResetEverything(){
		DespawnProxies ();
		foreach (Selectable item in completeList) {
			item.sel_RESPAWN ();
		}

	}

	public void DespawnProxies(){
		for (int i = completeList.Count - 1; i >= 0; i--) {
			if (completeList [i] != null && completeList[i].wasProxied) {
				// DestroyImmediate removes the object at once, so the following pruning pass sees
				// it as gone within this same call.
				GameObject.DestroyImmediate (completeList [i].gameObject);
				completeList.RemoveAt (i);
			}
		}
		CheckIntegrity ();

	}


	/// <summary>
	/// Returns the untagged biped in tickList whose point 1.5 above its feet lies closest to
	/// sourceTransform's forward axis, judged by the dot product; a cutoff of 0.9 admits about 26
	/// degrees off axis. A winner that is not a BipedBase yields null from the as cast.
	/// </summary>
	public BipedBase 	FindBipedNearestCrosshairs(Transform sourceTransform, float cutoffMinValue){

		var closestGuy = default(Selectable);
		var biggestDot = 0f;
		
		foreach (var guy in tickList) {
			if (guy == null || guy.cachedBiped == null || guy.cachedBiped.isTagged == true ) {
				continue;
			}



			var findPos = guy.transform.position + Vector3.up * 1.5f;


			var dot = Vector3.Dot((findPos - sourceTransform.position).normalized,sourceTransform.forward);

			if (dot < cutoffMinValue) {
				continue;
			}
			// The null check lets the first candidate win even when a negative cutoff admits a dot
			// below the starting 0.
			if (dot > biggestDot || closestGuy == null) {

				closestGuy = guy;
				biggestDot = dot;
			}
		}
		
		if (closestGuy != null) {
			return closestGuy as BipedBase;
		}
		
		return null;
		
	}


	/// <summary>
	/// Compares squared distances to avoid a square root and measures the cone in degrees; among
	/// all active matches it returns one chosen at random rather than the nearest, or null when
	/// none match.
	/// </summary>
	public Selectable FindSelectableInRange(Vector3 viewPos, Vector3 viewForward, float maxDistance, float viewConeMaxAngle){

		var rangeToSqr 	= maxDistance * maxDistance;
		var foundSelectables = new List<Selectable>();
		for (int i = 0; i < selectableList.Count; i++) {
			var s  = selectableList [i];
			if (s != null && s.gameObject.activeSelf) {
				var dist = (viewPos - s.transform.position).sqrMagnitude;
				if (dist < rangeToSqr) {
					var dirToViewer = (s.transform.position - viewPos).normalized;
					var angle = Vector3.Angle (dirToViewer, viewForward);
					if (angle < viewConeMaxAngle) {
						foundSelectables.Add (s);
					}
				}
			}
		}

		if (foundSelectables.Count > 0) {
			return foundSelectables[UnityEngine.Random.Range(0,foundSelectables.Count)];
		}

		return null;
	}

	public void DealSplashDamage(DamageTaker inSource){

		// Applies damage to every active, living DamageTaker in completeList other than the
		// source, with no distance test in this method, passing both positions to the target's
		// damage handler.
		if (inSource.myDamageType == DamageTaker.DamageType.none) {
			return;
		}

		// Enumerate a copy in case a DT object is destroyed mid-iteration.

		var copy = completeList.ToArray ();

		foreach (var guy in copy) {

			if (guy != null && guy != inSource) {

				if (guy.gameObject.activeSelf && guy.gameObject.activeInHierarchy) {

					if (guy is DamageTaker && !(guy as DamageTaker).dead) {

						var targetDT = guy as DamageTaker;
						targetDT.TakeDamageFromDamageSource (inSource, (inSource).transform.position, targetDT.transform.position, false);

					}

				}

			}

		}
	}

	/// <summary>
	/// Notifies ticking objects within maxDistance of worldPosition, or all of them when
	/// maxDistance is negative. Each receiver is added to ignoreList before its callback, and the
	/// same list is handed on, so onward broadcasts that reuse it skip objects already told; a
	/// caller-supplied list is changed in place.
	/// </summary>
	public void BroadcastSoundOrAlert(BroadcastAction inAction, float maxDistance = -1f, Vector3 worldPosition = default(Vector3), List<Selectable> ignoreList = null, Selectable damageSource = null){
		
		if (ignoreList == null) {
			ignoreList = new List<Selectable> ();
		}
		
		if (damageSource != null) {
			ignoreList.Add (damageSource);
		}

		var maxDistSqr = maxDistance * maxDistance;

		var listToCheck = tickList;

		// Only these two actions also reach ragdolls, through a merged copy; other actions iterate
		// tickList itself.
		if (inAction == BroadcastAction.enteringCinematicMode || inAction == BroadcastAction.LEVELPAUSED) {
			listToCheck = new List<Selectable> ();
			listToCheck.AddRange (tickList);
			listToCheck.AddRange (ragdollList);
		}
		
		// this iterates through the ticker, not the selectables.
		foreach (var s in listToCheck) {
			if (ignoreList.Contains(s)) {
				continue;
			}
			if (maxDistance < 0 || (worldPosition - s.transform.position).sqrMagnitude < maxDistSqr) {

				ignoreList.Add (s);
				s.OnBroadcastRecieved (inAction, worldPosition, ignoreList, damageSource);
			}
		}
	}


	/// <summary>
	/// Flips every registered object's active state, counts the results and shows the
	/// active/disabled totals in a toast.
	/// </summary>
	public void DebugToggleSelectables(){
		var activeCount = 0;
		var disabledCount = 0;
		for (int i = 0; i < completeList.Count; i++) {
			var selectable = completeList [i];
			if (selectable != null) {
				var active = selectable.gameObject.activeSelf;
				selectable.gameObject.SetActive (!active);
				if (selectable.gameObject.activeSelf) {
					activeCount++;
				} else {
					disabledCount++;
				}
			}
		}
		Toaster.Instance.MakeToast ("A/D " + activeCount + "/" + disabledCount, "A/D " + activeCount + "/" + disabledCount, IconEnumExtensions.spriteName(Icon.advert));
	}

	public void SetCollidersOnDamageTakers(bool inVal){
		
		// Pruning first means the loop never touches a destroyed DamageTaker.
		CheckIntegrity ();

		foreach (var s in damageTakerList) {
			s.EnableRayTraceColliders (inVal);
		}
	}

}

/*
 * Animates a reward chest that reveals one or more augment icons. ManualSetup caches the reward
 * state and builds a foreground and a background ItemIcon for each augment, all at zero scale.
 * ManualStart, PuffIntoExistence or autoRun on enable then launches OpenRoutine, which pops the
 * clasps, opens the lid, brings the icons out, waits on finishedTweeningIcon, optionally sends
 * icons to the inventory and shuts the lid. The tween helpers hand IconTweenFinished only to the
 * last icon's tween, and that callback sets the flag the routine waits on. ShakeSequence loops the
 * twitch tweens until Clicked sets gotTheClick. ManualSetup has to run before opening, because the
 * open logic reads the cached fields and the icon lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardChest : MonoBehaviour
{ 
	[Header("Public Members")]
	public bool autoRun;
	public bool mustWaitForClick;
	/// <summary>
	/// When set, OnEnable starts the ShakeSequence loop. If autoRun is also set, both coroutines
	/// run at once.
	/// </summary>
	public bool autoShake;
	
    public delegate void CrateCallback();
    /// <summary>
    /// Indexed per augment: foreground icons are parked here and TweenFromChest launches them from
    /// here. It needs at least as many entries as there are augments.
    /// </summary>
    public UIWidget[] spawnPoints;
    /// <summary>
    /// Slot layout for one augment, or for any count other than two or three. defactoContainer
    /// picks between this array and the two below.
    /// </summary>
    public UIWidget[] targetContainers;
	public UIWidget[] targetContainers2;
	public UIWidget[] targetContainers3;
	public TweenLocalEulers twitchTweener1;
	public TweenLocalEulers twitchTweener2;
	public TweenLocalEulers twitchTweener3;
	
	public TweenLocalEulers tweenClasp1;
    public TweenLocalEulers tweenClasp2;
    public TweenLocalEulers tweenClasp3;
    public TweenLocalEulers tweenClasp4;
    public TweenLocalEulers tweenLid;
    public TweenLocalEulers tweenLidShut;
    public TweenLocalEulers ribbon_bottom_1;
	public TweenLocalEulers ribbon_bottom_2;
	public TweenLocalEulers ribbon_bottom_2b;

    public ParticleSystem myParticles;
    public GameObject renderyParts;
	
	/// <summary>
	/// Cleared by ManualStart and set by IconTweenFinished. OpenRoutine keeps waiting frame by
	/// frame until it becomes true.
	/// </summary>
	public bool finishedTweeningIcon = false;

    [Header("Debug ReadOnly")]
    public RewardState cachedState;
    public CrateCallback cachedCallback;
    public List<Augment> cachedAugments;
    public bool cachedBonus;
    public bool cachedIsToday;
    public Transform cachedParent;
    public List<ItemIcon> foregroundIcons;
    public List<ItemIcon> backgroundIcons;
    /// <summary>
    /// Derived in ManualSetup. Missed covers both missed and notCompletable. NotMissed is true for
    /// any today chest whatever its state, and for collected ones. Future is true only for the
    /// future state.
    /// </summary>
    public bool cachedMissed;
    public bool cachedNotMissed;
    public bool cachedFuture;
	
	/// <summary>
	/// Set by SetGenericMode. It makes every icon fly out of the chest, skips the inventory step
	/// and makes IconTweenFinished skip overlays.
	/// </summary>
	public bool genericMode = false;
	
	/// <summary>
	/// ShakeSequence checks this between its steps. Clicked sets it and ShakeUntilClicked clears
	/// it.
	/// </summary>
	public bool gotTheClick = false;

	/// <summary>
	/// Chooses the layout by augment count: 2 gives targetContainers2, 3 gives targetContainers3,
	/// and anything else gives targetContainers. That includes a null list, 1 augment or 4 or more.
	/// For example, with three augments icon x is placed at targetContainers3[x].
	/// </summary>
	public UIWidget[] defactoContainer {
		get {
			if(cachedAugments != null) {
				if(cachedAugments.Count == 2) {
					return targetContainers2;
				}
				if(cachedAugments.Count == 3) {
					return targetContainers3;
				}
			}
			return targetContainers;
		}
	}

    /// <summary>
    /// Turns the visuals back on, since PreHide or PuffOutOfexistence may have hidden them, before
    /// any automatic routine starts.
    /// </summary>
    public void OnEnable() {
        renderyParts.gameObject.SetActive(true);

        if (autoRun) {
            StartCoroutine(OpenRoutine());
        }
		
        if (autoShake) {
            StartCoroutine(ShakeSequence());
        }
		
		
    }

    /// <summary>
    /// Clears the particle system through ManualStop when the object is turned off.
    /// </summary>
    public void OnDisable() {
        ManualStop();

        StopCoroutine(PuffIn2Frames());
        StopCoroutine(OpenRoutine());
    }

    /// <summary>
    /// Walks each list backwards and destroys each icon's GameObject immediately. The index and
    /// null checks skip entries that are already gone, because Unity's == null is true for
    /// destroyed objects. Both lists are then emptied so that ManualSetup can refill them.
    /// </summary>
    public void DestroyIcons() {

        for (int x = foregroundIcons.Count - 1; x >= 0; x--) {
            if (x < foregroundIcons.Count && foregroundIcons[x] != null) {
				DestroyImmediate(foregroundIcons[x].gameObject);
			}
        }

        for (int x = backgroundIcons.Count - 1; x >= 0; x--) {
            if (x < backgroundIcons.Count && backgroundIcons[x] != null) {
                DestroyImmediate(backgroundIcons[x].gameObject);
            }
        }

        foregroundIcons.Clear();
        backgroundIcons.Clear();
    }
    public void ManualStop() {

        StopPuffs();
    }
    /// <summary>
    /// Activating first matters: if the object was inactive, SetActive(true) runs OnEnable, which
    /// shows renderyParts. The next line then hides them again.
    /// </summary>
    public void PreHide() {
		gameObject.SetActive(true);
		renderyParts.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Call this before ManualSetup, because ManualSetup reads genericMode when it styles the
	/// background icons.
	/// </summary>
	public void SetGenericMode() {
		genericMode = true;
	}
	

	/// <summary>
	/// Wraps the single augment in a one-item list and defers to the list overload. With one
	/// augment, defactoContainer resolves to targetContainers.
	/// </summary>
	public void ManualSetup(bool inBonus, bool isToday, Transform inParent, RewardState inMode, CrateCallback inCallback, Augment inAugment) {
		var augments = new List<Augment>();
		augments.Add(inAugment);
		ManualSetup(inBonus,isToday,inParent,inMode, inCallback, augments);
	}


    /// <summary>
    /// Caches the reward context and rebuilds two icons per augment. The foreground icon starts at
    /// its spawn point at zero scale. The background icon sits in its container slot at zero scale.
    /// Nothing shows until OpenRoutine scales or tweens the icons in. spawnPoints and the chosen
    /// container array must hold at least inAugments.Count entries, or the indexing throws.
    /// </summary>
    public void ManualSetup(bool inBonus, bool isToday, Transform inParent, RewardState inMode, CrateCallback inCallback, List<Augment> inAugments) {
		
        cachedState = inMode;
        cachedCallback = inCallback;
        cachedAugments = inAugments;
        cachedBonus = inBonus;
        cachedParent = inParent;
        cachedIsToday = isToday;
        cachedMissed = cachedState == RewardState.missed || cachedState == RewardState.notCompletable;
        cachedNotMissed = cachedIsToday || cachedState == RewardState.collected;
        cachedFuture = cachedState == RewardState.future;

        // Removes the icons from any earlier setup so that repeated calls do not pile up icons.
        DestroyIcons();

        // Gives the two lower ribbon tweens independent random durations between 0.45 and 0.8
        // seconds. Bonus chests keep their configured durations.
        if (!cachedBonus) {
			ribbon_bottom_2.duration = UnityEngine.Random.Range(.45f,.8f);
			ribbon_bottom_2b.duration = UnityEngine.Random.Range(.45f,.8f);
        }

		for (int x = 0; x < cachedAugments.Count; x++) {
			ItemIcon foregroundIcon = ItemIcon.CreateForItem(inAugments[x], cachedParent, true, false, false, false);
			
			foregroundIcons.Add(foregroundIcon);
			
			foregroundIcon.isSelectable = false;
			foregroundIcon.myCollider.enabled = false;
			foregroundIcon.ShowBackground(false);
			
			foregroundIcon.mainWidget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			
			// Fits the icon to the slot through its anchors. It then clears the anchor and
			// refreshes, so the widget keeps that size without staying tied to the slot while it
			// moves.
			foregroundIcon.ExpandToGrid(defactoContainer[x].cachedTransform, defactoContainer[x].cachedTransform, 0);
			foregroundIcon.mainWidget.ResetAndUpdateAnchors();
			foregroundIcon.mainWidget.SetAnchor((Transform)null);
			
			foregroundIcon.mainWidget.ResetAndUpdateAnchors();
			
			// A depth 20 higher draws this icon above widgets left at the base depth, such as its
			// background twin.
			foregroundIcon.mainWidget.depth += 20;
			
			// Parks the icon at its spawn point with zero scale. TweenFromChest later flies it
			// from here to the background icon's position.
			foregroundIcon.transform.position = spawnPoints[x].transform.position;
			foregroundIcon.transform.localScale = Vector3.one*0;
			
			foregroundIcon.name = "_FORE_" + x + " " + name;
			
			foregroundIcon.UpdateWidgets(true);
			
			// A stack of one shows no stack count.
			if(inAugments[x].actualStackSize == 1) {
				foregroundIcon.ShowStack(false);
				foregroundIcon.ShowWideStack(false);
			}
			
			foregroundIcon.gameObject.SetActive(true);
			
			
			ItemIcon backgroundIcon = ItemIcon.CreateForItem(inAugments[x], cachedParent, true, false, false, false);
			backgroundIcons.Add(backgroundIcon);
			
			backgroundIcon.isSelectable = false;
			backgroundIcon.myCollider.enabled = false;
			
			backgroundIcon.ShowBackground(true);
            backgroundIcon.ShowForeground(cachedFuture);
            
			backgroundIcon.transform.position = defactoContainer[x].transform.position;
			
			
			
			backgroundIcon.mainWidget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			backgroundIcon.ExpandToGrid(defactoContainer[x].cachedTransform, defactoContainer[x].cachedTransform, 0);
			backgroundIcon.mainWidget.ResetAndUpdateAnchors();
			backgroundIcon.mainWidget.SetAnchor((Transform)null);
			backgroundIcon.mainWidget.ResetAndUpdateAnchors();
			
			
			
			
			
			// Background icons start with the item art hidden. TweenMyBackgroundInPlace,
			// TweenMyIconToInventory or BackgroundIconsShowForeground reveal it later.
			backgroundIcon.ShowForeground(false);
			
			// Styling by mode. Future rewards get a half-transparent white background sprite.
			// Missed or notCompletable rewards fade both sprites to half alpha. Generic mode skips
			// both.
			if(genericMode) {
				backgroundIcon.ShowForeground(false);
			}
			else if(inMode == RewardState.future) {
				backgroundIcon.itemSprite.color = Color.white;
				backgroundIcon.itemSprite.alpha = .5f;
			}
			else if(inMode == RewardState.missed || inMode == RewardState.notCompletable) {
				backgroundIcon.itemSprite.alpha = .5f;
				foregroundIcon.itemSprite.alpha = .5f;
			}
			
			backgroundIcon.transform.localScale = Vector3.one*0;
			
			backgroundIcon.name = "_BACK_" + name;

			backgroundIcon.gameObject.SetActive(true);
        }

        
    }

    public void StopPuffs() {
        myParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		
    }
    public void PuffOutOfexistence() {
        renderyParts.gameObject.SetActive(false);
        myParticles.Play(true);
    }
    /// <summary>
    /// Clears old particles, activates the object and starts PuffIn2Frames. autoStart defaults to
    /// true here, so ManualStart runs once the visuals appear. PuffIn2Frames' own default is false.
    /// </summary>
    public void PuffIntoExistence(bool autoStart = true) {

        StopPuffs();
        renderyParts.gameObject.SetActive(false);

        gameObject.SetActive(true);
        StartCoroutine(PuffIn2Frames(autoStart));
    }
    /// <summary>
    /// Waits for two end-of-frame points, then plays the particles. It shows the chest 0.14 s
    /// later, so the puff comes before the chest appears.
    /// </summary>
    IEnumerator PuffIn2Frames(bool autoStart = false) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        myParticles.Play(true);

        yield return new WaitForSeconds(.14f);
        renderyParts.gameObject.SetActive(true);
		if(autoStart) {
			ManualStart();
		}
    }

    /// <summary>
    /// Branch order matters. Bonus is checked first, then notMissed, where a today chest also
    /// selects its background icons, then missed, then future, which also starts the second twitch
    /// tween. If all four cached flags are false, nothing starts.
    /// </summary>
    public void ManualStart() {

		
		finishedTweeningIcon = false;
		
        renderyParts.gameObject.SetActive(true);

        if (cachedBonus) {
            StartCoroutine(OpenRoutine());
        }
        else if (cachedNotMissed) {
            if (cachedIsToday)
            {
                foreach (ItemIcon iter in backgroundIcons) {
                    if(iter != null)
                        iter.Select(true, true);
                }
            }

            StartCoroutine(OpenRoutine());
        }
        else if (cachedMissed) {
            StartCoroutine(OpenRoutine());
        }
        else if (cachedFuture) {
			twitchTweener2.ManualStart();
            StartCoroutine(OpenRoutine());
        }
    }



	/// <summary>
	/// Places a yellow spark 0.25 units from the transform toward the UI camera, and points it
	/// along the camera-to-transform direction. The spark is scaled to 0.01 and put on the
	/// AugGraphics layer.
	/// </summary>
	public void DoEffect(Transform inTransform) {
		Vector3 chestMid = inTransform.position;
		ParticleBase popFx = ParticleManager.Instance.SpawnParticle(
			ExplosionGraphics.MenuSpark_Yellow,
			Vector3.zero);
			
		Vector3 goalPos = (chestMid - LastUICam.Instance.transform.position).normalized;
		
		popFx.transform.position = chestMid + goalPos*-.25f;
		popFx.transform.localScale = Vector3.one*.01f;
		popFx.transform.forward = goalPos;
		popFx.gameObject.layer = (int)Layer.AugGraphics;
		popFx.destroyOnMainMenu = false;
	}

    /// <summary>
    /// Scales every remaining icon out with a no-op callback, so finishedTweeningIcon stays as it
    /// was.
    /// </summary>
    public void ManualFadeIconOut() {
		for(int x = 0; x < foregroundIcons.Count; x++) {
			if(foregroundIcons[x] != null)
				foregroundIcons[x].TweenScaleOut(NullCallback);
		}
		
		for(int x = 0; x < backgroundIcons.Count; x++) {
			if(backgroundIcons[x] != null)
				backgroundIcons[x].TweenScaleOut(NullCallback);
		}
		
    }
	
	/// <summary>
	/// Stops all three twitch tweens. The flag ends ShakeSequence at its next check, not in the
	/// middle of a wait.
	/// </summary>
	public void Clicked() {
		gotTheClick = true;
		
		
		twitchTweener1.ManualStop();
		twitchTweener2.ManualStop();
		twitchTweener3.ManualStop();
		
	}
	
	
	public void ShakeUntilClicked() {
		
		gotTheClick = false;
		StartCoroutine(ShakeSequence());
			
	}
	
	/// <summary>
	/// One pass runs twitch 1 twice (waiting 1 s, then 0.5 s), then twitch 2, then twitch 3 0.3 s
	/// later, then waits 0.6 s. That is about 2.4 s per pass. Each pass starts a new coroutine for
	/// the next one.
	/// </summary>
	IEnumerator ShakeSequence() {
		twitchTweener1.ManualStart();
		yield return new WaitForSeconds(1);
		if(gotTheClick) yield break;
		twitchTweener1.ManualStart();
		yield return new WaitForSeconds(.5f);
		if(gotTheClick) yield break;
		twitchTweener1.ManualStop();
		twitchTweener2.ManualStart();
		if(gotTheClick) yield break;
		yield return new WaitForSeconds(.3f);
		twitchTweener3.ManualStart();
		if(gotTheClick) yield break;
		yield return new WaitForSeconds(.6f);
		if(gotTheClick) yield break;
		
		StartCoroutine(ShakeSequence());
	}
	
    /// <summary>
    /// For future chests, the foreground icons are first moved onto their background slots, and the
    /// clasp, lid and ribbon tweens are skipped, so the chest stays shut. The timing is a 0.5 s
    /// shake for bonus chests, four clasps 0.1 s apart, then the lid and ribbons, then 1.4 s before
    /// the icons appear.
    /// </summary>
    public IEnumerator OpenRoutine() {

		if(cachedFuture) {
			for(int x = 0; x < foregroundIcons.Count; x++) {
				foregroundIcons[x].transform.position = backgroundIcons[x].transform.position;
			}
		}
		
		if(cachedBonus) {
			twitchTweener2.ManualStart();
			yield return new WaitForSeconds(.5f);
		}
		
		if(!cachedFuture) {
			tweenClasp1.ManualStart();
			DoEffect(tweenClasp1.transform);
		}
		
        yield return new WaitForSeconds(.1f);

		if(!cachedFuture) {
			tweenClasp2.ManualStart();
			DoEffect(tweenClasp2.transform);
		}
        yield return new WaitForSeconds(.1f);
		
		if(!cachedFuture) {
			tweenClasp3.ManualStart();
			DoEffect(tweenClasp3.transform);
		}
        yield return new WaitForSeconds(.1f);
		
		if(!cachedFuture) {
			tweenClasp4.ManualStart();
			DoEffect(tweenClasp4.transform);
		}
        yield return new WaitForSeconds(.1f);
		

        if (!cachedFuture) {
            tweenLid.ManualStart();
            ribbon_bottom_1.ManualStart();
            ribbon_bottom_2.ManualStart();
			ribbon_bottom_2b.ManualStart();
        }


        yield return new WaitForSeconds(1.4f);

        // Icons appear 0.2 s apart. In generic mode, or for non-future notMissed chests, they fly
        // from the chest. Otherwise only the background icon scales in, with its item art shown.
        for (int x = 0; x < cachedAugments.Count; x++){
			
			if(genericMode) {
				TweenMyIconFromChest(x);
			}
            else if (cachedNotMissed && !cachedFuture) {
                TweenMyIconFromChest(x);
            }
            else {
                TweenMyBackgroundInPlace(x);
            }
            yield return new WaitForSeconds(.2f);
        }

        // Waits for the last icon's tween callback. With no augments, nothing sets the flag and
        // the routine stays here.
        while (!finishedTweeningIcon) {
            yield return new WaitForEndOfFrame();
        }
		
		yield return new WaitForSeconds(1f);
		
		
		
        // Only a today chest sends its icons to the inventory, 0.2 s apart. Generic mode skips
        // this step.
        for (int x = 0; x < cachedAugments.Count; x++){
			
			if(genericMode) {
				//Do nothing
			}
            else if (cachedIsToday) {
                TweenMyIconToInventory(x);
            }
            yield return new WaitForSeconds(.2f);
        }
		
		
		

        yield return new WaitForSeconds(.3f);

        // Non-future chests shut the lid 0.3 s after the inventory step.
        if (!cachedFuture) {
            tweenLidShut.ManualStart();
        }
		


        while (!finishedTweeningIcon) {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Flies the foreground icon from its spawn point to its background twin and scales the
    /// background in. Only the last index passes IconTweenFinished. With two icons, for example,
    /// the end of index 1's tween is what releases OpenRoutine.
    /// </summary>
    public void TweenMyIconFromChest(int inIndex){
        bool isLast = inIndex == cachedAugments.Count - 1;
        foregroundIcons[inIndex].TweenFromChest(spawnPoints[inIndex].transform.position, backgroundIcons[inIndex].transform.position, inCallback: (isLast) ? new ItemIcon.TweenCallback(IconTweenFinished) : NullCallback);
		backgroundIcons[inIndex].TweenScaleIn(NullCallback);
    }


    /// <summary>
    /// Used for missed and future chests. It shows the item art on the background icon and scales
    /// it in, while the foreground icon stays where it is.
    /// </summary>
    public void TweenMyBackgroundInPlace(int inIndex){
	
		bool isLast = inIndex == cachedAugments.Count - 1;
        backgroundIcons[inIndex].ShowForeground(true);
		backgroundIcons[inIndex].TweenScaleIn(inCallback: (isLast) ? new ItemIcon.TweenCallback(IconTweenFinished) : NullCallback);
    }
	
    /// <summary>
    /// The null check skips a foreground icon that was destroyed before this step, but the
    /// background icon is used unchecked.
    /// </summary>
    public void TweenMyIconToInventory(int inIndex){
        bool isLast = inIndex == cachedAugments.Count - 1;
		backgroundIcons[inIndex].ShowForeground(true);
        if(foregroundIcons != null && foregroundIcons[inIndex] != null)
			foregroundIcons[inIndex].TweenToInventory(inCallback: (isLast) ? new ItemIcon.TweenCallback(IconTweenFinished) : NullCallback);
    }
	
	/// <summary>
	/// Both helpers loop to cachedAugments.Count, so they expect icon lists built by ManualSetup
	/// from that same list.
	/// </summary>
	public void BackgroundIconsShowForeground(bool inVal) {
        for (int x = 0; x < cachedAugments.Count; x++){
            backgroundIcons[x].ShowForeground(inVal);
        }
	}
	
	public void ForegroundIconsShowForeground(bool inVal) {
        for (int x = 0; x < cachedAugments.Count; x++){
            foregroundIcons[x].ShowForeground(inVal);
        }
	}

    /// <summary>
    /// Once the last tween ends, stamps each surviving icon pair with the collected overlay for
    /// notMissed chests or the exit overlay for missed ones. Future chests and generic mode get no
    /// overlay. It then sets the flag that OpenRoutine waits on.
    /// </summary>
    public void IconTweenFinished() {

		if(!genericMode) {
			for(int x = 0; x < foregroundIcons.Count; x++) {
				if(foregroundIcons[x] != null) {
					if(cachedNotMissed) {
						foregroundIcons[x].SetOverlay(Icon.collected);
						backgroundIcons[x].SetOverlay(Icon.collected);
					}
					else if(cachedMissed) {
						foregroundIcons[x].SetOverlay(Icon.exit);
						backgroundIcons[x].SetOverlay(Icon.exit);
					}
					else if(cachedFuture) {
					}
				}
			}
		}
		
		
		finishedTweeningIcon = true;
		
    }


    /// <summary>
    /// No-op passed to tweens that need a callback but no follow-up.
    /// </summary>
    public void NullCallback() {

    }
	
	/// <summary>
	/// Turns the foreground colliders back on after ManualSetup disabled them, and gives each icon
	/// the ChestBase to notify.
	/// </summary>
	public void SetNotify(ChestBase inBase) {
		for(int x = 0; x < foregroundIcons.Count; x++) {
			foregroundIcons[x].SetNotifyChestBase(inBase);
			foregroundIcons[x].myCollider.enabled = true;
		}
	}
	
}

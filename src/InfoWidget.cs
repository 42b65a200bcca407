/*
 * Clones a prototype StatLabel into seven labels, one per WeaponStat value 0 to 6, and lays them
 * out along the main widget's width or stacks them in a column. ManualStart caches the weapon
 * before calling UpdateLabels, which does nothing without a weapon. UpdateLabels spawns the labels
 * once, repositions them, then refreshes each one with WeapSelect's focus flag. After cloning, the
 * prototype is hidden; it remains only as the template for parent, position, rotation, scale and
 * height.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoWidget : BasicSpringWidget {
	[Header("Public Members")]
	public StatLabel protoLabel;
	public UIWidget referenceWidget;
	
	[Header("Top Stuff")]
	public bool isVertical;
	public float topOffset = 20;
	
	[Header("Debug (ReadOnly)")]
	public List<StatLabel> spawnedLabels;
	public bool hasSpawnedLabels = false;
	
	public Weapon cachedWeapon;
	
	//-------------------------------------------------------
	override public void ManualStart( Weapon inWeapon ){
		// This must be set before UpdateLabels, which returns early on null and whose spawn step
		// passes this weapon to each label's Init.
		cachedWeapon = inWeapon;
		base.ManualStart( inWeapon );
		
		UpdateLabels();
	}
	
	//-------------------------------------------------------
	override public void Started(){
		base.Started();
		SnapLeft();
	}

	//-------------------------------------------------------
	public void SnapLeft(){
	}
	
	//-------------------------------------------------------
	public void SpawnLabels(){
		// Without this guard, repeated UpdateLabels calls would add duplicates. The positioning
		// code expects spawnedLabels[i] to hold stat i.
		if( hasSpawnedLabels ){ return; }
		hasSpawnedLabels = true;
		
		for( int i=0; i<7; i++ ){
			GameObject newLabelGO = Instantiate( protoLabel.gameObject ) as GameObject;
			newLabelGO.name = "STATLABEL_" + i + "_" + ( (WeaponStat) i ).ToString();
			// Parenting first and then copying local values places each clone exactly where the
			// prototype sits.
			newLabelGO.transform.parent = protoLabel.transform.parent;
			newLabelGO.transform.localPosition = protoLabel.transform.localPosition;
			newLabelGO.transform.localEulerAngles = protoLabel.transform.localEulerAngles;
			newLabelGO.transform.localScale = protoLabel.transform.localScale;
			StatLabel newLabel = newLabelGO.GetComponent<StatLabel>();
			newLabel.Init( (WeaponStat) i, cachedWeapon );
			spawnedLabels.Add( newLabel );
		}
		
		UpdateLabelPositionsHorizontal();
		
		// Cloning happens while the prototype is still active, so the copies start active.
		protoLabel.gameObject.SetActive( false );
	}
	
	//-------------------------------------------------------
	public void UpdateLabelPositionsHorizontal(){
		int statCount = 7;
		for( int i=0; i<statCount; i++ ){
			WeaponStat thisStat = (WeaponStat) i;
			bool isFocusStat = WeapSelect.Instance.focusType.AffectsStat( thisStat );
			StatLabel thisLabel = spawnedLabels[ i ];
			// For a 700-wide widget, each slot is 100, label i centres at 100i+50, and the -350
			// shift below puts label 0 at -300 and label 6 at 300.
			float boundSize = isVertical? mainWidget.height: mainWidget.width;
			float incrementalSize = boundSize / statCount;
			float xPos = isVertical? protoLabel.transform.localPosition.x: incrementalSize * i + incrementalSize * 0.5f;
			float yPos = isVertical? incrementalSize * i + incrementalSize * 0.5f: protoLabel.transform.localPosition.y;
			float zPos = protoLabel.transform.localPosition.z;

			
			if( isVertical ){
				// With a label height of 30 and a topOffset of 20, label 0 sits at -35 and label 1
				// at -71, each row being one height plus 6 lower.
				thisLabel.transform.localPosition = new Vector3(
					xPos,
					-( i * ( protoLabel.mainWidget.height + 6 ) ) - topOffset - protoLabel.mainWidget.height * 0.5f,
					zPos );
			}else{
				//used for actual width
				thisLabel.mainWidget.width = (int)(incrementalSize -6.0f);
				
				//used for width used for adjusting labels
				if( isFocusStat ){ thisLabel.mainWidget.width += 4; }
				// A 100 slot gives a width of 94, and the focus stat gets 98.
				thisLabel.transform.localPosition = new Vector3(
					- boundSize * 0.5f + xPos,
					yPos,
					zPos );
			}
		}
	}
	
	//-------------------------------------------------------
	public void UpdateLabels(){
		if( cachedWeapon == null ){ return; }
		
		SpawnLabels();
		UpdateLabelPositionsHorizontal();
		foreach( StatLabel thisLabel in spawnedLabels ){
			// Labels are refreshed after repositioning, so the widths set above are in place
			// first.
			thisLabel.Refresh( cachedWeapon, WeapSelect.Instance.isFocused, false );
		}
	}
}

/*
 * Fills a reward info panel from an Augment with its name, description, type icon and stats. It
 * then asks RewardManager for the item's daily or bonus state and writes a status line that
 * includes how many days remain. Days are counted against the player's current calendar day. The
 * inventory button, its icon and the tinted reward widget are only enabled when the item is
 * collected.
 */
using UnityEngine;

public class Info_Rewards : MonoBehaviour {

	[Header("Public Members")]
	public UISprite icon;
	public UILabel headerLabel;
	public UILabel bodyLabel;
	public StatsGroup myStatsGroup;
	
	//for controling the inventory button in relation to whether they've equipped the item
	public UIWidget rewardWidget;
	public UILabel rewardLabel;
	public UIWidget inventoryButton;
	public UIWidget inventoryButtonIcon;
	
	//-------------------------------------------------------
	public void CloseClicked() {
	}
		
	//-------------------------------------------------------
	public void ManualStart(Augment inAugment, bool isBonus){
		headerLabel.text = inAugment.myName;
		bodyLabel.text = inAugment.description;
		icon.spriteName = inAugment.myType.GetSpriteName();
		// Bonus and daily rewards have separate index spaces, and the same index feeds both the
		// state lookup and the day count.
		int index = isBonus?RewardManager.Instance.BonusIndexOf( inAugment ): RewardManager.Instance.IndexOf( inAugment );

		myStatsGroup.ShowStatsForAugment( inAugment );
		
		RewardState state = isBonus? RewardManager.Instance.GetBonusRewardState( index ):RewardManager.Instance.GetDailyRewardState( index );
		// Index 5 on calendar day 3 gives 2 days to wait.
		int daysUntil = index - (int)SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar;
		if( isBonus ){
			int firstInBonus = RewardManager.Instance.FirstItemForBonus( index );
			// A bonus becomes due on the day three past its group's first item. For example, first
			// item 8 gives 11, and on day 9 that leaves 2 days.
			int lastInBonus = firstInBonus + 3;
			daysUntil = lastInBonus - (int)SaveDataManager.Instance.playerAnalytics.currentDayOfCalendar;
		}
		rewardLabel.text = RewardManager.TextForState( state, inAugment.myName, inAugment.maxStackSize, daysUntil );

		// The BoxCollider2D decides whether the inventory button takes clicks. In the uncollected
		// case, the reward widget is hidden through alpha 0 rather than deactivated.
		if( state == RewardState.collected ){
			inventoryButton.GetComponent<BoxCollider2D>().enabled = true;
			inventoryButtonIcon.gameObject.SetActive( true );
			rewardWidget.color = new Color( 1.0f, 0.54f, 0 );
			rewardWidget.alpha = 1;
		} else {
			inventoryButtonIcon.gameObject.SetActive( false );
			inventoryButton.GetComponent<BoxCollider2D>().enabled = false;
			rewardWidget.alpha = 0;
		}
	}
	
	
}

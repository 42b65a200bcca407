/*
 * Copies LevelManager's last fail reason into a label whenever the object is enabled.
 */
using UnityEngine;

public class FailUI : MonoBehaviour
{
    public UILabel reasonLabel;

    public void OnEnable()
    {
        reasonLabel.text = LevelManager.Instance.lastFailReason;
    }
}

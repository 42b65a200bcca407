/*
 * The in-game timer and objective readout. Every frame it shows the LevelBlob's timer string and
 * its instruction string (targets left, skulls); it pulses the timer when time is added and the
 * objective when a target dies or escapes.
 */
using UnityEngine;

/// <summary>
/// The HUD's timer and objective labels.
/// </summary>
public class TimerUI : MonoBehaviour
{
    /// <summary>
    /// The one instance.
    /// </summary>
    public static TimerUI Instance;

    /// <summary>
    /// Shows the time left.
    /// </summary>
    [Header("Public Members")]
    public UILabel timerLabel;

    /// <summary>
    /// Shows the objective.
    /// </summary>
    public UILabel instructionLabel;

    /// <summary>
    /// Played when time is added.
    /// </summary>
    public UITweener timerPulse;

    /// <summary>
    /// Played when a target dies or escapes.
    /// </summary>
    public UITweener instructionPulse;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        Refresh();
    }

    /// <summary>
    /// A target escaped: shows and pulses the objective.
    /// </summary>
    public void RegisterEnemyEscapee()
    {
        Refresh();
        Pulse(instructionPulse);
    }

    /// <summary>
    /// A target died: shows and pulses the objective.
    /// </summary>
    public void RegisterEnemyDeath()
    {
        Refresh();
        Pulse(instructionPulse);
    }

    /// <summary>
    /// Time was added: shows and pulses the timer.
    /// </summary>
    public void PulseTimer()
    {
        Refresh();
        Pulse(timerPulse);
    }

    private void Refresh()
    {
        if (LevelBlob.Instance == null)
        {
            return;
        }
        timerLabel.text = LevelBlob.Instance.timerString;
        instructionLabel.text = LevelBlob.Instance.uncachedInstructionString;
    }

    private static void Pulse(UITweener inTweener)
    {
        inTweener.ResetToBeginning();
        inTweener.PlayForward();
    }
}

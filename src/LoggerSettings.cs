/// <summary>
/// Serializable options for hiding, reopening, visible line count, label spacing, font size and
/// repeated-message cutoff.
/// </summary>
[System.Serializable]
public class LoggerSettings
{
    public bool StartHidden = false;
    public bool AllowReopen = true;
    public int MaxLinesVisible = 20;
    public float LabelSpacing = 4;
    public int FontSize = 18;
    public int RepeatedMessageCutOff = 5;
}

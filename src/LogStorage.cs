/// <summary>
/// Serializable record of one log entry: its shown text, Unity log type and stack trace, all set
/// together by the constructor.
/// </summary>
[System.Serializable]
public class LogStorage
{

    public string VisibleString;
    public UnityEngine.LogType StringType;
    public string StackTrace;

    public LogStorage(string InVisibleString, UnityEngine.LogType InStringType, string InStackTrace)
    {
        VisibleString = InVisibleString;
        StringType = InStringType;
        StackTrace = InStackTrace;
    }
}

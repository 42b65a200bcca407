/// <summary>
/// Three options: allow multiple, restart itself, or ignore; allowMultiple is 0.
/// </summary>
public enum MultiPlay { allowMultiple, restartSelf, ignore }

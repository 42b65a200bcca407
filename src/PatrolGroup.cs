/// <summary>
/// Same values as ExitGroup: none 0, colours 1 to 6, patterns 7 to 11, COUNT 12.
/// </summary>
public enum PatrolGroup
{
    none = 0,

    // just common colours
    blue,
    red,
    green,
    orange,
    purple,
    yellow,

    // special weird texture things
    darkish,
    lightish,
    polkadot,
    hstripes,
    vstripes,

    COUNT
};

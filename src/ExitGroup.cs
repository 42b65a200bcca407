/// <summary>
/// Exit groups by colour or pattern; COUNT comes to 12, after none and eleven groups.
/// </summary>
public enum ExitGroup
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

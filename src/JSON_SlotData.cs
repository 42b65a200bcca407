/*
 * Serializable records for slot data: two lists of slot entries, each with an id, update time,
 * active flag and two URLs.
 */
using System.Collections.Generic;

[System.Serializable]
public class JSON_SlotData_Lists
{
    public List<JSON_SlotData> slots;
    public List<JSON_SlotData> containers;
}

[System.Serializable]
public class JSON_SlotData
{
    public string slotid = string.Empty;
    public long updatetime;
    public bool active;
    public string adurl;
    public string imgurl;
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Public fields of a Serializable class are stored by field name, so renaming one changes the
/// stored data.
/// </summary>
[System.Serializable]
public class JsonFileData  
{
    public List<JsonSlotData> slots;    //Can be null e.g. do not initilize in any shape or form.
    public List<JsonSlotData> containers;
}

//Pack of Json Data
[System.Serializable]
public class JsonSlotData
{
    public string slotid;
    public long updatetime;
    public bool active;    
    public string adurl;
    public string imgurl;
}

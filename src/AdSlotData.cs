/*
 * Holds a slot number and its adverts; the constructor defaults the slot to -1 and replaces a null
 * list with an empty one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdSlotData
{


    public int slotInt, lastSlotId;
    public List<AdData> advert = new List<AdData>();
    public AdSlotData(int newSlotInt = -1, List<AdData> newAdvert = null)
    {
        slotInt = newSlotInt;
        advert = newAdvert != null ? newAdvert : new List<AdData>();
    }
}

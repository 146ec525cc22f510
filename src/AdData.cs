using System;

/// <summary>
/// One advert of an AdSlotData slot; nothing in the game reads its fields.
/// </summary>
[Serializable]
public class AdData
{
}

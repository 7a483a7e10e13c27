using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// An outfit ("jas") for the host character, set in the inspector; skinName is its Spine skin.
/// eventId ties it to an event, with that event's currency as its price.
/// </summary>
[Serializable]
public class Wardrobe
{
    public string name;
    public string skinName;
    public bool isOwned;
    public bool isUsed;
    public int eventId;

    public int priceCoin;
    public int priceBedug;
    public int priceKetupat;
    public int priceBendera;

    [JsonIgnore]
    public Sprite buttonSprite;
}

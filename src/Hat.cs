using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A hat ("topi") for the host character; attachmentName is its Spine attachment. A regular hat
/// is bought with sirup once hats[conditionId] is owned; its effects add to time-trial rewards.
/// </summary>
[Serializable]
public class Hat
{
    public int id;
    public string name;
    public string attachmentName;
    public bool isOwned;
    public bool isUsed;
    public int eventId;
    public int conditionId;

    public int priceSirup;
    public int priceDonat;
    public int priceGaruda;
    public int priceMic;
    public int priceTangan;

    public HatEffect[] effects;

    [JsonIgnore]
    public Sprite buttonSprite;
}

/// <summary>
/// A worn hat's bonus: value more of currency on reward tier (3 for every tier), at most max a
/// day (0 for no cap), counted in totalToday.
/// </summary>
[Serializable]
public class HatEffect
{
    public Currency currency;
    public int tier;
    public int value;
    public int max;
    public int totalToday;
    public DateTime lastEffectUseDate;
}

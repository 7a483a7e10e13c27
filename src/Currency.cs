/// <summary>
/// Reward and price currencies. The values index GlobalScript.currencySprites, so the sprites
/// follow this order.
/// </summary>
public enum Currency
{
    koin,
    kado,
    bedug,
    ketupat,
    sirup,
    donat,
    bendera,
    garuda,
    mic,
    tangan
}

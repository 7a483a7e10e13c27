namespace Utility
{
    /// <summary>
    /// Which music SoundManager has chosen; SoundNone until the first menu or game scene.
    /// </summary>
    public enum SoundStats
    {
        SoundNone,
        SoundMenu,
        SoundGame
    }
}

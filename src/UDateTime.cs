using System;

/// <summary>
/// A date set in the inspector. It converts to DateTime wherever one is expected; a date left
/// unset is DateTime.MinValue.
/// </summary>
[Serializable]
public class UDateTime
{
    public DateTime dateTime;

    public static implicit operator DateTime(UDateTime udt)
    {
        return udt.dateTime;
    }
}

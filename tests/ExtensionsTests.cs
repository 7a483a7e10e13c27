/*
 * Checks the string, number, time and Transform extension methods that the game scripts call, one
 * behaviour per test.
 */
using UnityEngine;
using Xunit;

public class ExtensionsTests
{
    [Fact]
    public void EditCharAtReplacesOneCharacter()
    {
        Assert.Equal("ABC", "A_C".EditCharAt("B", 1));
        Assert.Equal("*BC", "ABC".EditCharAt("*", 0));
        Assert.Equal("AB*", "ABC".EditCharAt("*", 2));
    }

    [Fact]
    public void ToSentenceCaseCapitalisesEachSentenceOnly()
    {
        // All letters are lowered first, then the first letter of the text and of each part after
        // '.', '?' or '!' is raised; an empty string stays empty.
        Assert.Equal("Ibu kota indonesia", "IBU KOTA INDONESIA".ToSentenceCase());
        Assert.Equal("Satu. Dua? Tiga!", "satu. DUA? tiga!".ToSentenceCase());
        Assert.Equal("", "".ToSentenceCase());
    }

    [Fact]
    public void InFindsTheValueAndToleratesANullList()
    {
        Assert.True(2.In(new[] { 1, 2, 3 }));
        Assert.False(4.In(new[] { 1, 2, 3 }));
        Assert.False(1.In((int[])null));
    }

    [Fact]
    public void TimeFormats()
    {
        // 3725 s is 1 h 2 min 5 s. 93600 s shows as 26 hours, so hours never roll over into days.
        // A negative time shows as all zeros.
        Assert.Equal("01:02:05", 3725f.FormatTimeHMS());
        Assert.Equal("26:00:00", 93600f.FormatTimeHMS());
        Assert.Equal("00:00:00", (-5f).FormatTimeHMS());
        Assert.Equal("00:10", 600f.FormatTimeHM());
        Assert.Equal("1 jam 5 menit", 3900f.FormatTimeJM());
        Assert.Equal("1 hari 3 jam", 97200f.FormatTimeDH());
    }

    [Fact]
    public void RoundToNearestMultipleRoundsHalvesAwayFromZero()
    {
        // 31 is 11 above 20 and 9 below 40, so it goes to 40. 30 lies exactly halfway and also
        // goes up to 40.
        Assert.Equal(40, 31.RoundToNearestMultiple(20));
        Assert.Equal(20, 29.RoundToNearestMultiple(20));
        Assert.Equal(40, 30.RoundToNearestMultiple(20));
        Assert.Equal(0, 9.RoundToNearestMultiple(20));
    }

    [Fact]
    public void SetLocalPositionXKeepsYAndZ()
    {
        GameObject go = new GameObject("t");
        go.transform.localPosition = new Vector3(1, 2, 3);
        go.transform.SetLocalPositionX(9);
        Assert.Equal(new Vector3(9, 2, 3), go.transform.localPosition);
        Host.Reset();
    }
}

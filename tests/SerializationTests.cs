/*
 * Saves a tuned and a default car setup, restarts the game over the same saved data, and checks
 * that both load back with identical serialized strings. It runs once under a dot-decimal culture
 * and once under a comma-decimal one.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class SerializationTests
{
    // Also on a phone whose language writes decimals with a comma: the colour keeps the dot form.
    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]
    public void CarSetupsAreSavedAndLoadedBackAfterARestart(string language)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(language);
        World.Fresh();
        new GameObject("DataManager").AddComponent<DataManager>();
        // The second field holds three comma-separated decimals, so writing 0,5 under de-DE would
        // break the exact match below.
        CarData tuned = new CarData("3|0.5,0.3,0.2|2|1|5|4|3|2|1|6|7");
        CarData plain = new CarData();
        plain.carIndex = 9;

        Serialization.SaveCarData(new CarData[] { tuned, plain });
        // Restart keeps the data folder but drops memory, so the loaded array can only come from
        // what was saved.
        World.Restart();
        CarData[] loaded = Serialization.LoadCarData();
        CultureInfo.CurrentCulture = culture;

        Assert.Equal(2, loaded.Length);
        Assert.Equal("3|0.5,0.3,0.2|2|1|5|4|3|2|1|6|7", loaded[0].GetSerializedString());
        Assert.Equal(plain.GetSerializedString(), loaded[1].GetSerializedString());
    }
}

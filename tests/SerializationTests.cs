using UnityEngine;
using Xunit;

public class SerializationTests
{
    [Fact]
    public void CarSetupsAreSavedAndLoadedBackAfterARestart()
    {
        World.Fresh();
        new GameObject("DataManager").AddComponent<DataManager>();
        CarData tuned = new CarData("3|0.5,0.3,0.2|2|1|5|4|3|2|1|6|7");
        CarData plain = new CarData();
        plain.carIndex = 9;

        Serialization.SaveCarData(new CarData[] { tuned, plain });
        World.Restart();
        CarData[] loaded = Serialization.LoadCarData();

        Assert.Equal(2, loaded.Length);
        Assert.Equal("3|0.5,0.3,0.2|2|1|5|4|3|2|1|6|7", loaded[0].GetSerializedString());
        Assert.Equal(plain.GetSerializedString(), loaded[1].GetSerializedString());
    }
}

// The car instantiator prefab that the scenes refer to: the 16 cars with their kind and prices (the
// car index order of CarInstantiator's garage lists; car 0 is owned from the start, 13 is unlocked by a
// "like", 8, 9, 10, 12 and 15 are the bosses' cars).
using System;
using UnityEngine;

public static partial class Scenes
{
    private static readonly int[] carCashPrices = { 0, 4000, 8000, 14000, 22000, 32000, 45000, 60000, 0, 0, 0, 80000, 0, 0, 100000, 0 };
    private static readonly int[] carMPPrices = { 0, 20, 40, 60, 80, 100, 130, 160, 0, 0, 0, 200, 0, 0, 250, 0 };

    public static CarInstantiator CarInstantiatorPrefab()
    {
        CarInstantiator carInstantiator = HostLoop.NewPrefab("CarInstantiator").AddComponent<CarInstantiator>();
        carInstantiator.cars = new CarInstantiatorData[carCashPrices.Length];
        for (int i = 0; i < carCashPrices.Length; i++)
        {
            CarInstantiatorData car = new CarInstantiatorData();
            car.type = i == 13 ? CarType.LIKE : Array.IndexOf(new int[] { 8, 9, 10, 12, 15 }, i) >= 0 ? CarType.BOSS : CarType.REGULAR;
            car.cashPriceIos = car.cashPriceAndroid = carCashPrices[i];
            car.mpPriceIos = car.mpPriceAndroid = carMPPrices[i];
            car.initialColor = Color.white;
            carInstantiator.cars[i] = car;
        }
        return carInstantiator;
    }
}

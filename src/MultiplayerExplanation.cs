/*
 * Grants multiplayer money when the intro panel starts and adjusts its layout to show or hide the
 * refund line. Start scans every car index and keeps the highest mpPrice among cars the inventory
 * does not own. It adds that amount to the MPMoney preference, and a tap on the panel's own UI
 * object destroys the panel.
 */
using UnityEngine;

public class MultiplayerExplanation : MonoBehaviour
{
    public CarInstantiator carInstantiator;

    private void Start()
    {
        var d7 = GameObject.Find("Description7").GetComponent<SpriteText>();
        d7.Text += "this device.";
        var obj = (IUIObject) gameObject.GetComponent(typeof (IUIObject));
        // Close is registered on this object's UI control, so the panel stays until it is tapped.
        obj.AddInputDelegate(Close);

        // Stays 0 when every car is owned, which hides the refund line below. Example: unowned
        // cars priced 50 and 120 give 120, and owned cars are skipped whatever their price.
        var refundMP = 0;
        var inventory = Inventory.GetInstance(carInstantiator);
        for (var i = 0; i < carInstantiator.carCount; i++)
        {
            if (!inventory.IsCarOwned(i))
            {
                var car = carInstantiator.GetCar(i);
                if (car.mpPrice > refundMP)
                {
                    refundMP = car.mpPrice;
                }
            }
        }

        print("refundMP = " + refundMP);
        var description = GameObject.Find("Description5");
        // Showing Description5 moves Description4, 6, 7 and 8 down by the same 0.3 units to make
        // room for it. The variable is reused to hold each of those objects in turn.
        if (refundMP > 0)
        {
            var movement = 0.3f;
            
            description.SetActiveRecursively(true);

            description = GameObject.Find("Description4");
            description.transform.position = new Vector3(
                description.transform.position.x,
                description.transform.position.y - movement,
                description.transform.position.z
                );

            description = GameObject.Find("Description6");
            description.transform.position = new Vector3(
                description.transform.position.x,
                description.transform.position.y - movement,
                description.transform.position.z
                );

            description = GameObject.Find("Description7");
            description.transform.position = new Vector3(
                description.transform.position.x,
                description.transform.position.y - movement,
                description.transform.position.z
                );

            description = GameObject.Find("Description8");
            description.transform.position = new Vector3(
                description.transform.position.x,
                description.transform.position.y - movement,
                description.transform.position.z
                );
        }
        else
        {
            description.SetActiveRecursively(false);
        }

        // A missing MPMoney key counts as 10, so a 120 refund on a device with no stored balance
        // saves 130.
        refundMP += ValteRixPlayerPrefs.GetInt("MPMoney", GlobalVars.initialMP);
        ValteRixPlayerPrefs.SetInt("MPMoney", refundMP);
        ValteRixPlayerPrefs.Save(true);
    }

    private void Close(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Destroy(gameObject);
        }
    }
}

using UnityEngine;

public class TunnelAvoidance : MonoBehaviour
{
    void OnTriggerEnter(Collider collision)
    {
        CarControlNoTorque carControlNoTorque = RaceControl.instance.GetPlayerCar().GetComponent<CarControlNoTorque>();

        // ignore if it's not the player's car
        if (collision.transform.root.GetComponent<CarControlNoTorque>() != carControlNoTorque)
        {
            return;
        }

        // ignore if its a explosion from emp or flame
        if (collision.GetComponent<EmpExplosionHelper>() != null || collision.GetComponent<FlameHelper>() != null)
        {
            return;
        }

        Debug.Log("TOLSTA tunneling " + GameManager.Instance.CurrentTrack + " " + collision.transform.position, collision.gameObject);

        carControlNoTorque.OnDeath(-1);
    }
}

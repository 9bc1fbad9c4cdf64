/*
 * Share handlers for the friend-code panel: each plays the button clip at half volume at the world
 * origin, then passes the code to Facebook, Twitter or email.
 */
using UnityEngine;

public class RedeemCodeShareButtons : MonoBehaviour
{
    public AudioClip uibtn;

    private void doShareFacebook()
    {
        AudioSource.PlayClipAtPoint(uibtn, Vector3.zero,0.5f);
        IntegrationFacebook.SendCode(this);
    }

    private void doShareTwitter()
    {
        AudioSource.PlayClipAtPoint(uibtn, Vector3.zero, 0.5f);
        IntegrationTwitter.SendCode(this);
    }

    private void doShareEmail()
    {
        AudioSource.PlayClipAtPoint(uibtn, Vector3.zero, 0.5f);
        IntegrationEmail.SendCode();
    }
}

using UnityEngine;
using System.Collections;

public class Finish : MonoBehaviour
{
    public Finish()
    {
    }
    public IEnumerator OnFinish()
    {
        this.particleEmitter.emit = true;
        yield return new WaitForSeconds(1f);
        this.particleEmitter.emit = false;
    }

}

/*
 * Emits particles for one second when run as a coroutine.
 */
using UnityEngine;
using System.Collections;

public class Finish : MonoBehaviour
{
    public IEnumerator OnFinish()
    {
        particleEmitter.emit = true;
        yield return new WaitForSeconds(1f);
        particleEmitter.emit = false;
    }

}

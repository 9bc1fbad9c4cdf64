/*
 * Abstract MonoBehaviour base: subclasses play a video as a coroutine and report completion, full
 * viewing and supplier.
 */
using UnityEngine;
using System.Collections;

///	<summary>
///	Base class for ways to display a promotional VIDEO.
///	</summary>
public abstract class IPromotionalVideo : MonoBehaviour
{
	public abstract IEnumerator Play (BoolContainer videoPlayed);

	public abstract bool HasFinished ();

	public abstract bool WasWatchedUntilTheEnd ();

	public abstract VideoSupplier GetSupplier ();

	public void Delete ()
	{
		// Destroys the whole GameObject, not just this component, so sibling components on it are
		// removed too.
		Destroy (gameObject);
	}
}

/*
 * Keeps at most one of several option objects active, choosing by index, both in play mode and in
 * the editor. SetIndex clamps the index, records it as applied and switches each option's
 * GameObject on or off. Update reapplies the index whenever the public field drifts from the
 * applied one, such as after an inspector edit.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CarUseOne : MonoBehaviour {
	private int appliedIndex = 0;
	public int index = 0;
	public bool canUseNone;
	public Transform[] options;
	public bool disableOnlyTopElement = false;

	void Start ()
	{
		SetIndex(index);
	}

	public Transform GetOption(int optionIndex)
	{
		// Clamps the same way as SetIndex but changes no state. With 4 options, 9 gives the last
		// option and -5 gives null only when canUseNone is set, otherwise option 0.
		if(optionIndex < 0) optionIndex = -1;
		if(optionIndex == -1 && !canUseNone) optionIndex = 0;
		if(optionIndex >= options.Length) optionIndex = options.Length - 1;
		if(optionIndex == -1) return null;
		return options[optionIndex];
	}
	
	public Transform GetRandomOption()
	{
		return options[Random.Range(0, options.Length)];
	}
	
	public Transform GetSelected()
	{
		if(appliedIndex >= 0 && appliedIndex < options.Length)
		{
			return options[appliedIndex];
		}
		else
		{
			return null;
		}
	}
	
	public void SetIndex(int setValue)
	{
		index = setValue;
		if(index < 0) index = -1;
		if(index == -1 && !canUseNone) index = 0;
		if(index >= options.Length) index = options.Length - 1;
		appliedIndex = index;
		
		for(int i = 0; i < options.Length; i++)
		{
			if(options[i] != null)
			{
				if(i == index)
				{
					options[i].gameObject.SetActiveRecursively(true);
				}
				else
				{
					// Deactivating only the root leaves the children's own active flags untouched.
					if(disableOnlyTopElement)
						options[i].gameObject.active = false; //this will be a problem: youw will have to set it back to true later, meh.
					else
						options[i].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	public void Cycle()
	{
		// From -1 this goes to 0, and from the last option it wraps back to 0.
		SetIndex((index + 1) % options.Length);
	}
	
	public int GetSelectedIndex()
	{
		return index;
	}
	
	void Update ()
	{
		//If at some moment in time the index was changed directly:
		if(appliedIndex != index)
		{
			SetIndex(index);
		}
	}
}

/*
 * Base for car controllers: Setup renames the object after the car and stores its index, and the
 * race hooks do nothing.
 */
using UnityEngine;

public class CarControllerBase : Photon.MonoBehaviour {

	int _index = -1;
	public int index {
		get {
			return _index;
		}
	}

	public virtual void Setup(int index, GameObject car) {
		name = " " + GetType() + ": " + car.name;
		_index = index;
	}
	
	public virtual void StartRace() {
	}
	
	public virtual void Finished(float time) {
		
	}
}

using UnityEngine;

public class Destructible : MonoBehaviour {

	public int maxLife = 10;
	public int currentLife { get; set; }
	public bool invincible = false;
	
	public DestructibleType type;	
	
	void Awake () {
		currentLife = maxLife;
		invincible= false;
	}
	
	/// <summary>
	/// Return true if something was done.
	/// This is needed for the BossCarController.
	/// </summary>
	/// <param name='deltaValue'>
	/// Delta value.
	/// </param>
	public bool ChangeLife(int deltaValue, bool broadcast, int aggressor) {
		if(deltaValue < 0 && invincible) return false;  //invincible we don't allow damage.
		if(currentLife <= 0)  return false;			 //Can't change if this thing is dead already.
		
		CarControlNoTorque car = GetComponent<CarControlNoTorque>();
		if(broadcast && car != null && car.carControllerRemotePlayer != null) {
			car.carControllerRemotePlayer.ChangeLife(deltaValue, aggressor);
			return false;
		} 
		
		if(deltaValue < 0) {
			currentLife = Mathf.Max(currentLife + deltaValue, 0);
		}
		else if(currentLife < maxLife) { //max life cannot change though.
			currentLife = Mathf.Min(currentLife + deltaValue, maxLife);
		}
		
		if(currentLife == 0){
			SendMessage("OnDeath", aggressor);
			return true;
		}
		
		return false;
	}
	
	
	public void SetCurrentToMax() {
		currentLife = maxLife;
	}
	
	public void ResetLife() {
		currentLife = Mathf.Max(maxLife, currentLife);
	}
	
	
	
	public float GetRelativeLife() {
		return (float)currentLife / maxLife;
	}
	
	public void SetShieldLife() {
		currentLife = Mathf.CeilToInt(maxLife * GlobalVars.shieldLifeFactor);
	}
}

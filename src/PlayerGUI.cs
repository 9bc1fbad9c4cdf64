/*
 * Forwards flip, death, bad-landing and kill events to the assigned MessageDisplay when one is
 * set; OnDeath forwards without its aggressor argument.
 */
using UnityEngine;

public class PlayerGUI : MonoBehaviour
{
	public MessageDisplay messages;
	
	private void OnFlip(int flipOrdinal)
	{
		if(messages != null)
			messages.Flip(flipOrdinal);
	}
	
	private void OnDeath(int aggressor)
	{
		if(messages != null)
			messages.Death();
	}
	
	private void OnBadLand()
	{
		if(messages != null)
			messages.BadLand();
	}
	
	private void OnKill()
	{
		if(messages != null)
			messages.Kill();
	}
}

/*
 * Implements IDataManager with no remote behaviour. It reports itself uninitialized with no rank
 * id, and its sync coroutines end at once. Only ApplyNewCredential does work, applying and then
 * removing every pending credential through CredentialManager.
 */
using UnityEngine;
using System.Collections;

public class DataManagerVoid : IDataManager{

	public override bool Initialized {
		get {
			return false;
		}
	}
	protected IEnumerator Init() {
		
		ValteRixPlayerPrefs.Init();
		CredentialManager.Init();
		
		yield break;
	}

	public override void Reinit() {
	}

	public override void Finish() {
	}
	
	public override bool RankIdReady {
		get {
			return false;
		}
	}

	public override IEnumerator SynchronizeRankingServer(){
		yield break;
	}
	
	public override IEnumerator SetNicknameForCloud(string nickname, System.Action<ValterixRankResponse> OnFinish){
		yield break;
	}

	public override void ChooseAccount(bool local) {
	}

	public override void ApplyNewCredential(){
		// The keys are copied first, so RemoveNewCredential does not change the collection while
		// it is being enumerated.
		var keys = new System.Collections.Generic.List<string>();

		foreach(var key in CredentialManager.NewCredentials.Keys) {
			keys.Add(key);
		}

		foreach(var key in keys) {
			CredentialManager.ApplyNewCredential(key);
			CredentialManager.RemoveNewCredential(key);
		}
	}

	public override void SynchronizeData(){
	}

	public override IEnumerator SynchronizeDataAndWait(){
		yield break;
	}

	public override void PrintType(){
		Debug.Log("Mobcloud Disabled!");
	}

}

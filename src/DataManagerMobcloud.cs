/*
 * Keeps the game's local preference store, a cloud save account and a ranking-server id in step,
 * with every step run as a coroutine. Init starts the cloud client, then gets or creates a rank
 * id, then reconciles saved data by version number, and finally reconciles login credentials
 * against the cloud account, raising events so a screen can show progress and conflicts. Every
 * cloud request follows one pattern: reset the shared _valterixCloudResult to Undefined, start the
 * client call with a callback that stores its output in fields, then poll until the callback sets
 * the result. Because that result and the fetched data live in shared fields, cloud work is
 * serialized through the _processingMobCloud flag and rank work through _processingRankServer; the
 * coroutine that takes a flag clears it when done, and Finish clears both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Prime31;

using Jupiter;
using System.Text;

/// <summary>
/// Implementation of IDataManager backed by ValterixCloud; the events it raises and StartCoroutine
/// come from the base type.
/// </summary>
public class DataManagerMobcloud : IDataManager
{
    public DataManagerMobcloud ( )
    {
        
    }

    /// <summary>
    /// True only after OnInitValterixCloud has seen an Ok result; Finish sets it back to false.
    /// </summary>
    public override bool Initialized
    {
        get
        {
            return _valterixCloudInitialized;
        }
    }

    /// <summary>
    /// Becomes true once a rank id is known, either already held by CredentialManager or retrieved
    /// or created in SynchronizeRankingServer; Finish leaves it unchanged.
    /// </summary>
    public override bool RankIdReady
    {
        get
        {
            return _rankIdReady;
        }
    }


    /// <summary>
    /// Version of the data last exchanged with the cloud from this device, kept in local prefs; 0
    /// when never synced, which matches the 0 a NotFound version lookup reports for a new account.
    /// </summary>
    private int GetLastSynchronizedDataVersion ( )
    {
        return ValteRixPlayerPrefs.GetInt( LAST_CLOUD_SYNC_VERSION, 0 );
	}

    /// <summary>
    /// Written together with Save so the version persists alongside the data it describes; callers
    /// set it only after a successful upload or a completed download.
    /// </summary>
    private void SetLastSynchronizedDataVersion ( int version )
    {
        ValteRixPlayerPrefs.SetInt( LAST_CLOUD_SYNC_VERSION, version );
        ValteRixPlayerPrefs.Save( false );
    }

    private static void Log ( string message )
    {
        Debug.Log( message );
    }

    /// <summary>
    /// Passes null for success or a localized message when a credential step failed; does nothing
    /// if no listener is subscribed.
    /// </summary>
    private void RaiseRefreshAccountScreen ( string errorMessage )
    {
        if ( RefreshAccountScreen != null )
        {
            RefreshAccountScreen( errorMessage );
        }
    }

    /// <summary>
    /// Raised before the processing flag is taken, so it fires even while another sync still holds
    /// that flag.
    /// </summary>
    private void RaiseNotifyValterixCloudProcessing ( )
    {
        if ( NotifyValterixCloudProcessing != null )
        {
            Debug.Log( "Processing notified" );
            NotifyValterixCloudProcessing( );
        }
    }

    /// <summary>
    /// Only called after ShowAccountConflictScreen has waited for a subscriber, so the null check
    /// here is a second guard.
    /// </summary>
    private void RaiseShowAccountConflictScreen ( Dictionary<string, object> credentialList, Dictionary<string, object> stringsDictionary )
    {
        if ( NotifyAccountConflict != null )
        {
            NotifyAccountConflict( credentialList, stringsDictionary );
        }
    }

    /// <summary>
    /// Runs the full startup sequence once; the two flags stop a second call from starting while
    /// one is running or after success. Each step waits on the previous one, and credentials are
    /// resolved only when the data sync set _dataSynchronized. When init fails the coroutine ends
    /// with initialized still false, so Reinit or SynchronizeData can try again.
    /// </summary>
    protected IEnumerator Init ( )
    {
        if ( !_valterixCloudInitialized && !_valterixCloudInitializing )
        {
            Debug.Log( "Initializing MobCloud!" );

            _valterixCloudInitializing = true;

            // Local prefs and credentials are loaded before the cloud client starts, because
            // InitMobCloud reads the stored anonymous id through GetAnonymousId.
            ValteRixPlayerPrefs.Init();
            CredentialManager.Init();

            _valterixCloud = ValterixCloud.Instance;

            // OnInitValterixCloud sets _valterixCloudInitialized on an Ok result, which is what
            // the next check reads.
            yield return StartCoroutine( InitMobCloud() );

            if ( _valterixCloudInitialized )
            {
                yield return StartCoroutine( SynchronizeRankingServer() );

                yield return StartCoroutine( SynchronizePlayerPrefs() );

                if ( _dataSynchronized )
                {
                    yield return StartCoroutine( ResolveCredentials() );
                }
                else
                {
                    Debug.Log("COULD NOT SYNCRONIZE PLAYERPREFS");
                }

                Debug.Log( "MobCloud Initialized" );
            }
            else
            {
                Debug.Log( "Unable to initialize MobCloud" );
                
            }

            // Cleared on both paths so a later Reinit can retry after a failure.
            _valterixCloudInitializing = false;
        }
    }

    /// <summary>
    /// Starts Init without waiting; a call while initializing or after success does nothing.
    /// </summary>
    public override void Reinit ( )
    {
        StartCoroutine( Init() );
    }

    /// <summary>
    /// Stops every running coroutine of this object, including any that hold the processing flags,
    /// so the flags are reset here; otherwise later waits in WaitForValterixCloudProcessing or
    /// WaitForRankServerProcessing would loop forever. _rankIdReady and the cached cloud data are
    /// kept.
    /// </summary>
    public override void Finish ( )
    {
        Debug.Log("DataManager Finish");
        StopAllCoroutines();
        _dataSynchronized = false;
        _processingMobCloud = false;
        _processingRankServer = false;
        _valterixCloudInitializing = false;
        _valterixCloudInitialized = false;
    }

    /// <summary>
    /// Ensures a rank id: uses the one CredentialManager already holds, else asks the rank server
    /// for the id tied to the cloud id, else registers a new one under the nickname guest_ plus the
    /// cloud id. Each outcome is logged as a MobCloudTrack event through the shared parameters
    /// dictionary, which the callbacks overwrite in turn.
    /// </summary>
    public override IEnumerator SynchronizeRankingServer ( )
    {
        // Takes the rank-server flag; both exits below clear it.
        yield return StartCoroutine( WaitForRankServerProcessing() ); 
       
        if( !CredentialManager.HasRankId() )
        {
            Dictionary<String,String> parameters = new Dictionary<string, string>();
            parameters["RankServer"] = "Called";
            IntegrationFlurry.LogEventWithParameters("MobCloudTrack",parameters); 
            
            // The callback runs only when the lookup hands it a value: -1 for no response, or the
            // id when the response is fetched and non-negative; an id of 0 is still treated as not
            // found here.
            yield return StartCoroutine(RetrieveRankIdForCloudID(delegate(int rankId) { 
                if (rankId > 0)
                {
                    parameters["RankServer"] = "ID Retrieved: "+ rankId;
                    IntegrationFlurry.LogEventWithParameters("MobCloudTrack",parameters);
                    
                    CredentialManager.ResolveNewRankId(rankId.ToString());
                    _rankIdReady = true;
                    Debug.Log("TOLSTA PASSED rankid found: " + rankId);
                }
                else
                {
                    parameters["RankServer"] = "Not Retrieved: "+ rankId;
                    IntegrationFlurry.LogEventWithParameters("MobCloudTrack",parameters);
                }

                return ; 
            }));
            
            // Returning early skips registering a second id for the same cloud account.
            if( _rankIdReady ) // already have rank id
            {
                _processingRankServer = false;
                yield break;
            }
            
            // Registers a new entry; on success its id becomes the stored rank id, otherwise
            // _rankIdReady stays false and a later SynchronizeCloudAndRank tries again.
            yield return StartCoroutine(SetNicknameForCloud("guest_"+_valterixCloud.Id ,delegate(ValterixRankResponse response) { 
                     
                if ( response != null && response.MyID > 0 )
                {
                    parameters["RankServer"] = "ID Created: "+ response.MyID;
                    IntegrationFlurry.LogEventWithParameters("MobCloudTrack",parameters);
                    
                    CredentialManager.ResolveNewRankId(response.MyID.ToString());
                    _rankIdReady = true;
                }
                else
                {
                    if(response!= null)
                    {
                        parameters["RankServer"] = "Not Created: "+ response.MyID;
                        IntegrationFlurry.LogEventWithParameters("MobCloudTrack",parameters);
                    }
                    else
                    {
                        parameters["RankServer"] = "Not Created: response is null";
                        IntegrationFlurry.LogEventWithParameters("MobCloudTrack",parameters);
                    }
                    
                    Debug.Log("Error: SetNicknameForCloud: "+response);
                }
                
                return ;
            }));
        }
        else
        {
            // An id kept from an earlier run is enough; no server call is made.
            _rankIdReady = true;
        }

        _processingRankServer = false;
    }
    
    /// <summary>
    /// Asks the rank server for the id linked to the current cloud id, then reads the stored
    /// response for that request type. Does nothing when RankIdFound is null, and skips the
    /// callback when the response is not in the fetched state or holds a negative id, leaving the
    /// caller's state unchanged.
    /// </summary>
    IEnumerator RetrieveRankIdForCloudID(Action<int> RankIdFound )
    {
        yield return StartCoroutine(ValterixRankClientManager.Instance.GetMyIDCloud(_valterixCloud.Id));
        
        ValterixRankResponse resp = ValterixRankClientManager.Instance.getResponse(ValterixRankEnums.RankRequestType.GetMyIDCloud);
       
        Debug.Log("TOLSTA resp "+ (resp != null));
        
        if(RankIdFound == null)
        {
            Debug.Log("TOLSTA rankidfound == null");
            yield break;
        }
        
        if(resp == null)
        {
            Debug.Log("TOLSTA rankid not found");
            RankIdFound(-1);
            yield break;
        }

        Debug.Log("TOLSTA PASSED GetMyIDCloud state: " + resp.connectionState + " rankid:" + resp.MyID);

        if (resp.MyID >= 0 && resp.connectionState == ValterixRankEnums.RankStateEnum.fetched && RankIdFound != null)
        {
            RankIdFound(resp.MyID);
        }
    }
    
    /// <summary>
    /// Sends the id, the nickname and the index of the best owned car, then hands the stored
    /// response, possibly null, to OnFinish, which must not be null.
    /// </summary>
    IEnumerator SetNicknameForCloudWithId ( string id, string nickname, Action<ValterixRankResponse> OnFinish)
    {
        yield return StartCoroutine(ValterixRankClientManager.Instance.SetMyIDCloud(id, nickname, _carInstantiator.getCarIndex(Inventory.GetInstance(_carInstantiator).BestCarOwned)));

        ValterixRankResponse resp = ValterixRankClientManager.Instance.getResponse(ValterixRankEnums.RankRequestType.SetMyIDCloud);

        OnFinish(resp);
    }

    /// <summary>
    /// Same as SetNicknameForCloudWithId, for the cloud id this device is signed in with.
    /// </summary>
    public override IEnumerator SetNicknameForCloud ( string nickname, Action<ValterixRankResponse> OnFinish)
    {
         yield return StartCoroutine(SetNicknameForCloudWithId(_valterixCloud.Id, nickname, OnFinish));
    }

    /// <summary>
    /// Reconciles local prefs with the current cloud account by version. Example: last synced 3 and
    /// cloud 3 is treated as up to date, so local data is uploaded as version 4; cloud 5 is newer
    /// than what this device last saw, so ComparePlayerPrefs picks the copy with the higher score.
    /// </summary>
    IEnumerator SynchronizePlayerPrefs ( )
    {   
        // Takes the cloud-processing flag, cleared at the end whatever the result.
        yield return StartCoroutine( WaitForValterixCloudProcessing() );

		// Reset so callers such as Init read true only if this run completed a transfer or took
		// the version error branch.
		_dataSynchronized = false;

        yield return StartCoroutine( GetMobCloudDataVersion() );

        // NotFound counts as success: the version callback then reports 0, so a new account with a
        // last synced version of 0 uploads version 1.
        if ( _valterixCloudResult == ValterixCloudResult.Ok || _valterixCloudResult == ValterixCloudResult.NotFound )
        {
            // An equal version triggers an upload even when nothing changed locally, raising the
            // cloud version by one each time.
            if ( _valterixCloudDataVersion == GetLastSynchronizedDataVersion() )
            {
                // Cloud is up to date
                yield return StartCoroutine( LocalToCloud() );
            }
            else if ( _valterixCloudDataVersion > GetLastSynchronizedDataVersion() )
            {
                // check if local is better than cloud
                yield return StartCoroutine( ComparePlayerPrefs() );
            }
            else
            {
                // A cloud version below the local one is logged and accepted as synchronized
                // without moving any data.
                _dataSynchronized = true;

                Log( "Error: local version (" + GetLastSynchronizedDataVersion() + ") should not be greater than cloud version (" + _valterixCloudDataVersion + ")" );
            }
        }
        else
        {
            // On a server error nothing is transferred and _dataSynchronized stays false, so Init
            // skips credential resolution.
            Log( "Server Error: " + _valterixCloudResult );
        }

		_processingMobCloud = false;
    }

    /// <summary>
    /// Downloads the cloud data and scores both copies with GetPlayerPrefsValue; ties favour the
    /// cloud. Example: cloud worth 1200 and local 900 gives CloudToLocal; with no cloud data the
    /// cloud score is -1, which loses to any local score of 0 or more. If the download fails
    /// nothing is written and _dataSynchronized stays false.
    /// </summary>
    IEnumerator ComparePlayerPrefs ( )
    {
        yield return StartCoroutine( GetMobCloudData() );

        if ( _valterixCloudResult == ValterixCloudResult.Ok || _valterixCloudResult == ValterixCloudResult.NotFound )
        {
            int localPlayerPrefsValue = GetPlayerPrefsValue( ValteRixPlayerPrefs.GetIntegersDictionary(), ValteRixPlayerPrefs.GetStringsDictionary() );
            
            int cloudPlayerPrefsValue = -1;

            if ( _valterixCloudData != null )
            {
                // The cloud data must hold the integers and strings entries as dictionaries; a
                // missing entry throws.
                Dictionary<string, int> valterixCloudIntegerDictionary = GenericDictionaryToIntDictionary( _valterixCloudData[INTEGERS_DICTIONARY] as Dictionary<string, object> );

                Dictionary<string, string> valterixCloudStringDictionary = GenericDictionaryToStringDictionary( _valterixCloudData[STRINGS_DICTIONARY] as Dictionary<string, object> );
                
                cloudPlayerPrefsValue = GetPlayerPrefsValue( valterixCloudIntegerDictionary, valterixCloudStringDictionary );
            }

            Log( "Comparing: " + cloudPlayerPrefsValue + " => " + localPlayerPrefsValue );

            if ( cloudPlayerPrefsValue >= localPlayerPrefsValue )
            {
                CloudToLocal();
            }
            else
            {
                yield return StartCoroutine( LocalToCloud() );
            }
        }
    }

    /// <summary>
    /// Loads the other account's credentials, version and data under _requestedId, overwriting the
    /// fields that CloudToLocal reads, so choosing the cloud account applies that account's data
    /// and version. Only the result of the last request, the data download, decides the branch
    /// below.
    /// </summary>
    IEnumerator ResolveAccountConflict ( )
    {
        _dataSynchronized = false;

        yield return StartCoroutine( ListMobCloudCredentials( _requestedId ) );


        yield return StartCoroutine( GetMobCloudDataVersion( _requestedId ) );

        yield return StartCoroutine( GetMobCloudData( _requestedId ) );

        if ( _valterixCloudResult == ValterixCloudResult.Ok || _valterixCloudResult == ValterixCloudResult.NotFound )
        {
            if ( _valterixCloudData != null )
            {
                // A failed listing leaves the list null, so an empty dictionary is shown instead.
                Dictionary<string, object> credentialList = _valterixCloudCredentialList != null ? _valterixCloudCredentialList : new Dictionary<string, object>();

                yield return StartCoroutine( ShowAccountConflictScreen( credentialList, _valterixCloudData[STRINGS_DICTIONARY] as Dictionary<string, object> ) );
            }
            else
            {
                // Without remote data there is nothing to offer, so the local account is kept as
                // synchronized.
                _dataSynchronized = true;

                Log( "Remote Data Not Found or format not valid!" );
            }
        }
    }

    /// <summary>
    /// Waits until some listener subscribes, raises the conflict event, then waits until
    /// ChooseAccount sets _accountChosen; there is no timeout, so the coroutine stays suspended
    /// until a choice is made.
    /// </summary>
    IEnumerator ShowAccountConflictScreen ( Dictionary<string, object> credentialList, Dictionary<string, object> stringsDictionary )
    {
        while ( NotifyAccountConflict == null )
        {
            yield return null;
        }

        // Reset before raising so a choice left from an earlier conflict does not end this wait at
        // once.
        _accountChosen = false;

        RaiseShowAccountConflictScreen( credentialList, stringsDictionary );

        while ( !_accountChosen )
        {
            yield return null;
        }
    }

    /// <summary>
    /// Answer to the conflict screen. Choosing the cloud account copies its data locally, points
    /// the client at _requestedId and reloads the device's credentials from that account's list;
    /// choosing local only marks the data synchronized. Both paths end with _dataSynchronized true,
    /// which ResolveCredentials reads as a completed choice.
    /// </summary>
    public override void ChooseAccount ( bool local )
    {
        if ( !local )
		{
			CloudToLocal();
            _valterixCloud.Reinit( _requestedId );
            CredentialManager.Reinit();
            CredentialManager.Update( _valterixCloudCredentialList );
        }
        else
        {
            _dataSynchronized = true;
        }

        _accountChosen = true;
    }

    /// <summary>
    /// Replaces local prefs with the three dictionaries in _valterixCloudData, records the cloud
    /// version as last synced and schedules an app restart. _valterixCloudData must be non-null and
    /// hold all three entries.
    /// </summary>
    void CloudToLocal ( )
    {
        Dictionary<string, int> integerDictionary = GenericDictionaryToIntDictionary( _valterixCloudData[INTEGERS_DICTIONARY] as Dictionary<string, object> );
        Dictionary<string, float> floatDictionary = GenericDictionaryToFloatDictionary( _valterixCloudData[FLOATS_DICTIONARY] as Dictionary<string, object> );
        Dictionary<string, string> stringDictionary = GenericDictionaryToStringDictionary( _valterixCloudData[STRINGS_DICTIONARY] as Dictionary<string, object> );
        
        ValteRixPlayerPrefs.UpdateData( integerDictionary, floatDictionary, stringDictionary );
        CredentialManager.SyncLocalCredentials();
        
        Log( "Cloud => Local (v " + _valterixCloudDataVersion + ")" );

        _dataSynchronized = true;

        SetLastSynchronizedDataVersion( _valterixCloudDataVersion );

        GameManager.Instance.ScheduleAppRestart();
    }

    /// <summary>
    /// Uploads local prefs as the cloud version plus one. Only an Ok response records the new
    /// version locally and in _valterixCloudDataVersion; on failure both stay as they were and
    /// _dataSynchronized is not set.
    /// </summary>
    IEnumerator LocalToCloud ( )
    {
        // Reset before the upload because OnValterixCloudUpdateDataComplete sets the result that
        // the wait below polls for.
        _valterixCloudResult = ValterixCloudResult.Undefined;

        int version = _valterixCloudDataVersion + 1;

        yield return StartCoroutine( UploadData( version ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );

        if ( _valterixCloudResult == ValterixCloudResult.Ok )
        {
            Log( "Local => Cloud (v " + version + ")" );

            SetLastSynchronizedDataVersion( version );

            _valterixCloudDataVersion = version;

            Log( "Version " + GetLastSynchronizedDataVersion() );
            
            _dataSynchronized = true;
        }
        else
        {
            Debug.Log( "LocalToCloud: " + _valterixCloudResult );
        }
    }

    /// <summary>
    /// Packs the three local dictionaries under the same keys CloudToLocal reads back.
    /// </summary>
    IEnumerator UploadData ( int version )
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data[INTEGERS_DICTIONARY] = ValteRixPlayerPrefs.GetIntegersDictionary();
        data[FLOATS_DICTIONARY] = ValteRixPlayerPrefs.GetFloatsDictionary();
        data[STRINGS_DICTIONARY] = ValteRixPlayerPrefs.GetStringsDictionary();

        yield return StartCoroutine( _valterixCloud.UpdateData( data, version, OnValterixCloudUpdateDataComplete ) );
    }

    /// <summary>
    /// Reconciles credentials again after a new login; skipped with a log line when the cloud
    /// client is not initialized.
    /// </summary>
    public override void ApplyNewCredential ()
    {
        if( _valterixCloudInitialized )
        {
            StartCoroutine( ResolveCredentials() );
        }
        else
        {
            Debug.Log("COULD NOT APPLY CREDENTIAL DUE TO MOBCLOUD NOT INITIALIZED");
        }
    }

    /// <summary>
    /// Converts each value through its text form; a value that does not parse becomes 0, so 12 and
    /// "12" both give 12 and "abc" gives 0. orig must not be null, and a null value throws when
    /// ToString is called.
    /// </summary>
    private Dictionary<string, int> GenericDictionaryToIntDictionary ( Dictionary<string, object> orig )
    {
        Dictionary<string, int> retDictionary = new Dictionary<string, int>();

        foreach (string key in orig.Keys)
        {
            int val = 0;
            int.TryParse( orig[key].ToString(), out val );

            retDictionary.Add( key, val );
        }

        return retDictionary;
    }

    /// <summary>
    /// Same as the integer conversion with float parsing, so an unparsable value becomes 0.
    /// </summary>
    private Dictionary<string, float> GenericDictionaryToFloatDictionary( Dictionary<string, object> orig )
    {
        Dictionary<string, float> retDictionary = new Dictionary<string, float>();
        
        foreach (string key in orig.Keys)
        {
            float val = 0;
            float.TryParse( orig[key].ToString(), out val );
            
            retDictionary.Add( key, val );
        }
        
        return retDictionary;
    }

    /// <summary>
    /// Keeps only values that are strings; any other type, such as a number, becomes null under the
    /// same key.
    /// </summary>
    private Dictionary<string, string> GenericDictionaryToStringDictionary( Dictionary<string, object> orig )
    {
        Dictionary<string, string> retDictionary = new Dictionary<string, string>();
        
        foreach (string key in orig.Keys)
        {
            string val = orig[key] as string;
            
            retDictionary.Add( key, val );
        }
        
        return retDictionary;
    }

    /// <summary>
    /// Seeds the account just created for credential under _requestedId with a small fresh data
    /// set, registers a rank id for it and uploads the data. The data replaces _valterixCloudData,
    /// which the conflict screen then reads for its strings.
    /// </summary>
    IEnumerator UploadDataToNewAccount ( Dictionary<string,object> credential, string key)
    {
        // the version UpdateMobCloudData stores
        _valterixCloudDataVersion = 1;

        _valterixCloudData = new Dictionary<string, object>();
        _valterixCloudData[INTEGERS_DICTIONARY] = new Dictionary<string, object>();
        _valterixCloudData[FLOATS_DICTIONARY] = new Dictionary<string, object>();
        _valterixCloudData[STRINGS_DICTIONARY] = new Dictionary<string, object>();

        // These are references into _valterixCloudData, so every write below lands in the data
        // that is uploaded.
        Dictionary<string, object> cloudIntegers = _valterixCloudData[INTEGERS_DICTIONARY] as Dictionary<string, object>;
        Dictionary<string, object> cloudStrings = _valterixCloudData[STRINGS_DICTIONARY] as Dictionary<string, object>;


        // Seeded values come from fixed defaults or the current local prefs.
        cloudStrings["AnonymousId"] = _requestedId;
        cloudStrings["AppCircleLastShown"] = DateTime.Now.Ticks.ToString();
        cloudIntegers["AppCircleMultiplier"] = 2;
        cloudIntegers["SAMPLEVIDEOONE"] = ValteRixPlayerPrefs.GetInt( "SAMPLEVIDEOONE" );
        cloudIntegers["SAMPLEVIDEOTWO"] = ValteRixPlayerPrefs.GetInt( "SAMPLEVIDEOTWO" );
        cloudIntegers["SAMPLEVIDEOTHREE"] = ValteRixPlayerPrefs.GetInt( "SAMPLEVIDEOTHREE" );
        cloudIntegers["SAMPLEVIDEOFOUR"] = ValteRixPlayerPrefs.GetInt( "SAMPLEVIDEOFOUR" );

        // The version is stored inside the data as well as sent with the upload.
        cloudIntegers[LAST_CLOUD_SYNC_VERSION] = _valterixCloudDataVersion;
        // Records the new account's own credential under the same key it was looked up with.
        cloudStrings[key] = credential[key];

        // A rank id is added only when the server returns a positive one; otherwise the data goes
        // up without it.
        yield return StartCoroutine( SetNicknameForCloudWithId( _requestedId, "guest_" + _requestedId,  delegate(ValterixRankResponse response) {
      
            if ( response != null &&  response.MyID > 0)
            {
                cloudIntegers["rankid"] = response.MyID;
            }
            return ;
        }));

        if ( cloudIntegers.ContainsKey( "rankid" ) )
        {
            Dictionary<string, object> rankCredential = new Dictionary<string, object>();
            rankCredential["rankid"] = cloudIntegers["rankid"].ToString();

            yield return StartCoroutine( AddMobCloudCredentialForId( _requestedId, rankCredential ) );

            if ( _valterixCloudResult == ValterixCloudResult.Ok )
            {
                Log( "rankid Added" );
            }
        }

        // Uploaded whether or not the rank credential was added; only the logs show the outcome.
        yield return StartCoroutine( UpdateMobCloudData( _requestedId, _valterixCloudData ) );

        if ( _valterixCloudResult == ValterixCloudResult.Ok )
        {
            Log( "new data uploaded" );
        }
    }

    /// <summary>
    /// Makes the cloud account match the credentials known on this device. For each local
    /// credential it looks up which account owns it: unowned and under a key the account lacks, it
    /// is linked to this account; unowned but under a key the account already has, a new account is
    /// created for it and the user chooses; owned by another account, the user chooses between the
    /// two. The loop stops after the first conflict that ends in a choice, and the listener gets
    /// null or a localized error message at the end.
    /// </summary>
    IEnumerator ResolveCredentials ( )
    {
        // Raised before waiting for the processing flag.
        RaiseNotifyValterixCloudProcessing();

        yield return StartCoroutine( WaitForValterixCloudProcessing() );

        // Reloads credentials before NewCredentials and Credentials are read below.
        CredentialManager.Init();

        bool error = false;

        yield return StartCoroutine( ListMobCloudCredentials() );
        
        CredentialManager.Update( _valterixCloudCredentialList );
        
        Dictionary<string, object> cloudCredentials =  _valterixCloudCredentialList != null ? _valterixCloudCredentialList : new Dictionary<string, object>();


        // all credentials in this device
        Dictionary<string, object> localCredentials = new Dictionary<string, object>();


        // Copied into a separate dictionary because the loop below removes entries from
        // NewCredentials, which would break an enumeration of it.
        foreach (string key in CredentialManager.NewCredentials.Keys)
        {
            localCredentials[key] = CredentialManager.NewCredentials[key];
        }

        // cloud credentials missing
        foreach (string key in CredentialManager.Credentials.Keys)
        {
            // Stored credentials are added only when their key is missing from the cloud account's
            // list; for a key present in both sources, the stored credential replaces the new one.
            if(CredentialManager.Credentials.ContainsKey(key) && !cloudCredentials.ContainsKey(key))
            {
                localCredentials[key] = CredentialManager.Credentials[key];
            }
        }

        foreach (string key in localCredentials.Keys)
        {
            Dictionary<string, object> singleCredential = new Dictionary<string, object>();

            singleCredential[key] = localCredentials[key];

            Log( "Credential: " + singleCredential.toJson() );

            // Sets _requestedId to the owning account's id on Ok, or null on NotFound.
            yield return StartCoroutine( GetMobCloudId( singleCredential ) );

            if ( _valterixCloudResult == ValterixCloudResult.NotFound )
            {
                // The account already has a credential under this key, so instead of linking, a
                // separate account is created for this credential and the user picks one.
                if ( cloudCredentials.ContainsKey( key ) )
                {
                    yield return StartCoroutine( CreateNewMobCloudAccount( singleCredential ) );

                    if ( _valterixCloudResult == ValterixCloudResult.Ok  )
                    {
                        yield return StartCoroutine( UploadDataToNewAccount( singleCredential, key ) );

                        yield return StartCoroutine( ListMobCloudCredentials( _requestedId ) );

                        Log( "Resolving Same Credential Conflict" );

                        // The new account's strings, just built by UploadDataToNewAccount, are
                        // shown together with this credential.
                        yield return StartCoroutine( ShowAccountConflictScreen( singleCredential, _valterixCloudData[STRINGS_DICTIONARY] as Dictionary<string, object> ) );

                        // True only after ChooseAccount ran; comparing ids then tells whether the
                        // client was switched to the requested account.
                        if ( _dataSynchronized )
                        {
                            if( !string.Equals( ValterixCloud.Instance.Id, _requestedId ) )
                            {
                                Log( "Local Account chosen (Same cred)" );

                                // account logged out, did not log in

                                // the device logged on another account with the same credential
                                // logout this account
                                CredentialManager.LogoutPlugin(key);
                            }

                            // new account for this credential
                            CredentialManager.RemoveNewCredential( key );
                            // Ends the loop after one resolved conflict; remaining new credentials
                            // are not removed and can be processed by a later call.
                            break;
                        }
                        else
                        {
                            error = true;
                        }
                    }
                    else
                    {
                        // error creating the new account
                        Log( "Could not create the new account" );
                        error = true;
                    }
                }
                else
                {
                    // Nobody owns this credential and the account has no entry for its key, so it
                    // is linked to the current account.
                    yield return StartCoroutine( AddMobCloudCredential( singleCredential ) );

                    if ( _valterixCloudResult == ValterixCloudResult.Ok )
                    {
                        Log( "Automatic Linked: " + key );

                        // automatic credential added

                        // update new credentials file
                        CredentialManager.ApplyNewCredential( key );
                    }
                    else
                    {
                        error = true;

                        Log( "Could not Add the Credential " + key );
                    }
                }
            }
            else if ( _valterixCloudResult == ValterixCloudResult.Ok  )
            {
                // _requestedId now holds the owning account; an id different from the current one
                // is a conflict between two accounts.
                if( !string.Equals( _requestedId, _valterixCloud.Id ) )
                {
                    Log( "Resolving Credential Conflict" );

                    yield return StartCoroutine( ResolveAccountConflict() );


                    if ( _dataSynchronized )
                    {
                        if( !string.Equals( ValterixCloud.Instance.Id, _requestedId ) )
                        {
                            Log( "Local Account chosen" );

                            // account logged out, did not log in

                            // the device logged on another account with the same credential
                            // logout this account
                            CredentialManager.LogoutPlugin(key);
                        }

                        // new account for this credential
                        CredentialManager.RemoveNewCredential( key );
                        break;
                    }
                    else
                    {
                        error = true;
                    }
                }
                else
                {
                    Log( key + " belongs to this account" );
                }
            }
            else
            {
                error = true;
            }

            // error is never reset inside the loop, so after one failure no later key is removed
            // from the new credentials either, leaving them for the next attempt.
            if ( !error )
            {
                CredentialManager.RemoveNewCredential( key );
            }
        }

        string errorMessage;

        if ( error )
        {
            errorMessage = Localization.get( Messages.ValterixCloudServerErrorMessage );
        }
        else
        {
            errorMessage = null;
        }

        RaiseRefreshAccountScreen( errorMessage );

        // Releases the flag taken at the start of this coroutine.
        _processingMobCloud = false;      
    }

    /// <summary>
    /// Polls once per frame; every request helper resets the result to Undefined first and its
    /// callback sets the final value, with no timeout.
    /// </summary>
    private IEnumerator WaitForValterixCloudResponse ( )
    {
        while ( _valterixCloudResult == ValterixCloudResult.Undefined )
        {
            yield return null;
        }
    }

    /// <summary>
    /// Acts as a lock: waits while another coroutine holds the flag, then takes it. Checking and
    /// setting happen without a yield between them, so two coroutines on the main thread cannot
    /// both take it.
    /// </summary>
    private IEnumerator WaitForValterixCloudProcessing ( )
    {
        while ( _processingMobCloud )
        {
            yield return null;
        }

        _processingMobCloud = true;
    }
    
    /// <summary>
    /// Same lock pattern, for rank-server work.
    /// </summary>
    private IEnumerator WaitForRankServerProcessing ( )
    {
        while ( _processingRankServer )
        {
            yield return null;
        }

        _processingRankServer = true;
    }

    /// <summary>
    /// Scores a save for comparison: Money plus MPMoney times 100 plus GetCarsValue for the same
    /// dictionaries. Missing keys count as 0, since TryGetValue leaves its out value at 0. Example:
    /// Money 500 and MPMoney 3 give 500 + 300 = 800 before cars. A null integer dictionary scores
    /// -1.
    /// </summary>
    private int GetPlayerPrefsValue ( Dictionary<string, int> integerDictionary, Dictionary<string, string> stringDictionary )
    {
        if ( integerDictionary != null )
        {
            int value = 0;

            int playerMoney = 0;
            integerDictionary.TryGetValue( "Money", out playerMoney );
            value += playerMoney;

            int playerMPMoney = 0;
            integerDictionary.TryGetValue( "MPMoney", out playerMPMoney );
            value += playerMPMoney * 100;

            int carsValue = GetCarsValue( integerDictionary, stringDictionary );
            value += carsValue;

            return value;
        }

        return -1;
    }

    /// <summary>
    /// Skipped entirely while a data sync or init is running. Before init has succeeded it runs the
    /// whole Init; afterwards it retries the rank id only if none is ready, then syncs data.
    /// </summary>
    private IEnumerator SynchronizeCloudAndRank()
    {
        if( !_processingMobCloud && !_valterixCloudInitializing)
        {
            if ( !_valterixCloudInitialized )
            {
                yield return StartCoroutine( Init() );
            }
            else
            {
                if(!_rankIdReady)
                {
                    Debug.Log("Synchronizing Ranking Server");
                    yield return StartCoroutine( SynchronizeRankingServer() );
                }

                Debug.Log("Synchronizing Data");
                yield return StartCoroutine( SynchronizePlayerPrefs() );
            }
        }
    }

    /// <summary>
    /// Starts the sync without waiting; callers that need it finished use SynchronizeDataAndWait.
    /// </summary>
    public override void SynchronizeData ( )
    {
        StartCoroutine( SynchronizeCloudAndRank() );
    }
    
    /// <summary>
    /// Runs only the data sync and only once initialized; it does not retry init or the rank id.
    /// </summary>
    public override IEnumerator SynchronizeDataAndWait()
    {
         if ( _valterixCloudInitialized)
         {
            Debug.Log("SynchronizeDataAndWait");
            yield return StartCoroutine( SynchronizePlayerPrefs() );
         }
         else
         {
             Debug.Log("COULD NOT SYNC DATA DUE TO MOBCLOUD NOT SYNC'D");
         }
    }

    /// <summary>
    /// Passes GetAnonymousId so the client can read the stored id, and waits for
    /// OnInitValterixCloud to set the result.
    /// </summary>
    IEnumerator InitMobCloud ( )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.Init( GetAnonymousId, OnInitValterixCloud ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    /// <summary>
    /// Looks up the account owning credential; the callback fills _requestedId.
    /// </summary>
    IEnumerator GetMobCloudId ( Dictionary<string, object> credential )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.GetId( credential, OnValterixCloudGetIdComplete ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    IEnumerator AddMobCloudCredential ( Dictionary<string, object> credential )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.AddCredential( credential, OnValterixCloudAddCredential ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    IEnumerator AddMobCloudCredentialForId ( string id, Dictionary<string, object> credential )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;
        
        yield return StartCoroutine( _valterixCloud.AddCredentialForId( id, credential, OnValterixCloudAddCredential ) );
        
        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    /// <summary>
    /// Overloads taking id query that account; those without query the current one.
    /// </summary>
    IEnumerator GetMobCloudDataVersion ( string id )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.GetDataVersion( id, OnValterixCloudGetDataVersionComplete ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    IEnumerator GetMobCloudDataVersion ()
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.GetDataVersion( OnValterixCloudGetDataVersionComplete ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    IEnumerator GetMobCloudData ( string id )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.GetData( id, OnValterixCloudGetDataComplete ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    IEnumerator GetMobCloudData ( )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.GetData( OnValterixCloudGetDataComplete ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    /// <summary>
    /// Creates an account holding credential; on Ok the callback stores its id in _requestedId.
    /// </summary>
    IEnumerator CreateNewMobCloudAccount ( Dictionary<string, object> credential )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.CreateAnonymousWithCredential( credential, OnValterixCloudCreateAnonymousWithCredential ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    /// <summary>
    /// Always sends version 1, which UploadDataToNewAccount also writes into the data.
    /// </summary>
    IEnumerator UpdateMobCloudData ( string id, Dictionary<string, object> data )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;

        yield return StartCoroutine( _valterixCloud.UpdateData( id, data, 1, OnValterixCloudUpdateDataComplete ) );

        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    IEnumerator ListMobCloudCredentials ( )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;
        
        yield return StartCoroutine( _valterixCloud.ListCredentials( OnValterixCloudListCredentialsComplete ) );
        
        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    IEnumerator ListMobCloudCredentials ( string id )
    {
        _valterixCloudResult = ValterixCloudResult.Undefined;
        
        yield return StartCoroutine( _valterixCloud.ListCredentials( id, OnValterixCloudListCredentialsComplete ) );
        
        yield return StartCoroutine( WaitForValterixCloudResponse() );
    }

    /// <summary>
    /// Returns the stored id, or string.Empty when none is stored yet.
    /// </summary>
    private string GetAnonymousId ()
    {
        return ValteRixPlayerPrefs.GetString( "AnonymousId", string.Empty );
    }

    /// <summary>
    /// On Ok the id the client returns is stored as AnonymousId and saved, replacing any earlier
    /// one; the analytics event records whether an id was stored before.
    /// </summary>
    private void OnInitValterixCloud ( ValterixCloudResult result, string data )
    {
        System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

        if ( result == ValterixCloudResult.Ok  )
        {
            if( ValteRixPlayerPrefs.HasStringKey( "AnonymousId" ) )
            {
                parameters["Init"] = "Old Id:" + data;
                IntegrationFlurry.LogEventWithParameters( "MobCloudTrack", parameters );
            }
            else
            {
                parameters["Init"] = data;
                IntegrationFlurry.LogEventWithParameters( "MobCloudTrack", parameters );
            }

            Log( "ValterixCloud initialized: " + data );

            _valterixCloudInitialized = true;
            ValteRixPlayerPrefs.SetString( "AnonymousId", data );
            ValteRixPlayerPrefs.Save( false );
        }
        else
        {
            Log( "ValterixCloud Init error: " + data );
            parameters["Init"] = "Failed: " + data;
            IntegrationFlurry.LogEventWithParameters( "MobCloudTrack", parameters );
        }
        
        // Set last; this assignment is what releases WaitForValterixCloudResponse in InitMobCloud.
        _valterixCloudResult = result;
    }

    /// <summary>
    /// NotFound and errors both leave version 0; callers tell them apart by the result, and
    /// SynchronizePlayerPrefs proceeds only on Ok or NotFound.
    /// </summary>
    private void OnValterixCloudGetDataVersionComplete ( ValterixCloudResult result, string error, int version )
    {
        if ( result == ValterixCloudResult.Ok  )
        {
            _valterixCloudDataVersion = version;

            Log( "Valterix.GetDataVersion: ok" );
        }
        else if ( result == ValterixCloudResult.NotFound )
        {
            _valterixCloudDataVersion = 0;

            Log( "Valterix.GetDataVersion: no version set in server" );
        }
        else
        {
            _valterixCloudDataVersion = 0;

            Log( "Valterix.GetDataVersion: " + error );
        }
        
        _valterixCloudResult = result;
    }

    /// <summary>
    /// NotFound still keeps whatever data the client passes, possibly null; only other failures
    /// clear it.
    /// </summary>
    private void OnValterixCloudGetDataComplete ( ValterixCloudResult result, string error, Dictionary<string, object> data )
    {
        System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

        if ( result == ValterixCloudResult.Ok  )
        {
            parameters["GetData"] = "ok";
            _valterixCloudData = data;

            Log( "Valterix.GetData: ok" );
        }
        else if ( result == ValterixCloudResult.NotFound )
        {
            parameters["GetData"] = "Not Found";
            _valterixCloudData = data;

            Log( "Valterix.GetData: " + error );
        }
        else
        {
            parameters["GetData"] = "Failed: " + error;
            _valterixCloudData = null;

            Log( "Valterix.GetData: " + error );
        }

        _valterixCloudResult = result;

        IntegrationFlurry.LogEventWithParameters( "MobCloudTrack", parameters );
    }

    private void OnValterixCloudUpdateDataComplete ( ValterixCloudResult result, string error )
    {
        System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

        if ( result == ValterixCloudResult.Ok  )
        {
            parameters["UpdateData"] = "ok";
			Log( "ValterixCLoud.UpdateData oK" );
        }
        else
        {
            parameters["UpdateData"] = "Failed: " + error;
            Log( "ValterixCLoud.UpdateData Error: " + error );
        }

        _valterixCloudResult = result;

        IntegrationFlurry.LogEventWithParameters( "MobCloudTrack", parameters );
    }

    /// <summary>
    /// Only Ok leaves an id; any other result clears _requestedId.
    /// </summary>
    private void OnValterixCloudGetIdComplete ( ValterixCloudResult result, string data )
    {
        if ( result == ValterixCloudResult.Ok  )
        {
            _requestedId = data;

            Log( "ValterixCLoud.GetId: ok" );
        }
        else if ( result == ValterixCloudResult.NotFound )
        {
            _requestedId = null;

            Log( "ValterixCLoud.GetId: not found" );
        }
        else
        {
            _requestedId = null;

            Log( "ValterixCLoud.GetId Error: " + data );
        }

        _valterixCloudResult = result;
    }

    private void OnValterixCloudAddCredential ( ValterixCloudResult result, string data )
    {
        System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();

        if ( result == ValterixCloudResult.Ok  )
        {
            parameters["AddCredential"] = "ok";
            Log( "ValterixCLoud.AddCredential: ok" );
        }
        else
        {
            parameters["AddCredential"] = "Failed: " + data;
            Log( "ValterixCLoud.AddCredential Error: " + data );
        }

        _valterixCloudResult = result;

        IntegrationFlurry.LogEventWithParameters( "MobCloudTrack", parameters );
    }

    private void OnValterixCloudCreateAnonymousWithCredential ( ValterixCloudResult result, string data )
    {
        if ( result == ValterixCloudResult.Ok  )
        {
            _requestedId = data;
        }
        else
        {
            Log( "ValterixCLoud.CreateAnonymousWithCredential Error: " + data );
            _requestedId = null;
        }

        _valterixCloudResult = result;
    }

    /// <summary>
    /// A missing or failed list is stored as null; callers substitute an empty dictionary where
    /// they need one.
    /// </summary>
    private void OnValterixCloudListCredentialsComplete ( ValterixCloudResult result, string error, Dictionary<string, object> list )
    {
        if ( result == ValterixCloudResult.Ok  )
        {
            _valterixCloudCredentialList = list;
        }
        else if ( result == ValterixCloudResult.NotFound )
        {
            _valterixCloudCredentialList = null;

            Log( "ValterixCLoud.ListCredentials: null list" );
        }
        else
        {
            _valterixCloudCredentialList = null;
            Log( "ValterixCLoud.ListCredentials Error: " + error );
        }

        _valterixCloudResult = result;
    }

    /// <summary>
    /// Client instance taken from ValterixCloud.Instance in Init; every cloud request goes through
    /// it.
    /// </summary>
    private IValterixCloud _valterixCloud;

    /// <summary>
    /// Last credential list fetched; which account it belongs to depends on the last
    /// ListMobCloudCredentials call.
    /// </summary>
    private Dictionary<string, object> _valterixCloudCredentialList;
    /// <summary>
    /// Last downloaded or locally built data with Integers, Floats and Strings entries; read by
    /// CloudToLocal and the conflict screen.
    /// </summary>
    private Dictionary<string, object> _valterixCloudData;
    /// <summary>
    /// Cloud version from the last query, or the version just uploaded.
    /// </summary>
    private int _valterixCloudDataVersion;
    
    /// <summary>
    /// Account id from the last GetId or account creation; null after a failure.
    /// </summary>
    private string _requestedId;
    /// <summary>
    /// Shared outcome of the current request; Undefined means still waiting.
    /// </summary>
    private ValterixCloudResult _valterixCloudResult;

    /// <summary>
    /// True once local and cloud data are considered in step; also marks that a conflict choice was
    /// made.
    /// </summary>
    private bool _dataSynchronized = false;
    /// <summary>
    /// Lock flag for cloud work; see WaitForValterixCloudProcessing.
    /// </summary>
    private bool _processingMobCloud = false;

    private bool _valterixCloudInitialized = false;
    private bool _valterixCloudInitializing = false;
    /// <summary>
    /// Set by ChooseAccount to end the wait in ShowAccountConflictScreen.
    /// </summary>
    private bool _accountChosen = false;

    /// <summary>
    /// Lock flag for rank-server work.
    /// </summary>
    private bool _processingRankServer = false;
    private bool _rankIdReady = false;

    /// <summary>
    /// Keys of the three sections in cloud data.
    /// </summary>
    private const string INTEGERS_DICTIONARY = "Integers";
    private const string FLOATS_DICTIONARY = "Floats";
    private const string STRINGS_DICTIONARY = "Strings";

    /// <summary>
    /// Pref key for the last synced version; also written into the cloud integers of new accounts.
    /// </summary>
    private const string LAST_CLOUD_SYNC_VERSION = "LastCloudSyncVersion";

    public override void PrintType(){Debug.Log("Mobcloud Enabled!");}
}

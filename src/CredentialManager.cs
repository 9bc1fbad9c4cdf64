/*
 * Keeps a static in-memory map of the player's account ids (rank, Facebook, GREE, Game Center) and
 * mirrors it to ValteRixPlayerPrefs. A second map holds pending ids that are waiting to be
 * applied. Init or Reinit loads the stored ids. Update merges ids from a server dictionary and
 * saves them. SyncLocalCredentials reconciles the map with what is stored. A new id goes through
 * ResolveNewCredential into NewCredentials and notifies DataManager.Instance.
 * ApplyNewCredential(type) then stores and adds a pending id, and RemoveNewCredential drops it.
 * AddCredential and Update never overwrite an id already held, so the first id of a type stays
 * until the map is cleared or the entry is removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class CredentialManager
{
    // credentials
    private const string RANK_ID_KEY = "rankid";
    private const string FACEBOOK_ID_KEY = "facebookid";
    private const string GREE_ID_KEY = "greeid";
    private const string GAMECENTER_ID_KEY = "gamecenterid";

    /// <summary>
    /// Fixed order of the four types walked by Update and SyncLocalCredentials; only these keys are
    /// ever merged or reconciled.
    /// </summary>
    private static string[] _credentialsList = new string[] { RANK_ID_KEY, FACEBOOK_ID_KEY, GREE_ID_KEY, GAMECENTER_ID_KEY };
    /// <summary>
    /// AddCredential and SyncLocalCredentials insert strings, with the rank id as its decimal text
    /// (42 becomes "42"); Update inserts whatever object its input holds.
    /// </summary>
    private static Dictionary<string, object> _credentials = new Dictionary<string, object>();
    public static Dictionary<string, object> Credentials { get { return _credentials; } }

    /// <summary>
    /// Pending ids by type; they do not appear in Credentials until ApplyNewCredential copies one
    /// over.
    /// </summary>
    private static Dictionary<string, object> _newCredentials = new Dictionary<string, object>();
    public static Dictionary<string, object> NewCredentials { get { return _newCredentials; } }

    private static bool _initialized = false;
    public static bool Initialized { get { return _initialized; } }

    public static void Log(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Init()
    {
        // Repeat calls do nothing; Reinit is the way to force a reload.
        if (!_initialized)
        {
            // previously logged user
            int previousRankId = ValteRixPlayerPrefs.GetInt(RANK_ID_KEY);

            // Only a positive stored rank id is loaded; 0 or below counts as no rank id.
            if (previousRankId > 0)
                AddCredential(RANK_ID_KEY, previousRankId.ToString());

            // AddCredential drops null or empty strings, so unset keys leave no entry.
            AddCredential(FACEBOOK_ID_KEY, ValteRixPlayerPrefs.GetString(FACEBOOK_ID_KEY));
            AddCredential(GREE_ID_KEY, ValteRixPlayerPrefs.GetString(GREE_ID_KEY));
            AddCredential(GAMECENTER_ID_KEY, ValteRixPlayerPrefs.GetString(GAMECENTER_ID_KEY));

            _initialized = true;
        }
    }

    /*
     * Clears all credentials and reloads them from the locally stored ids.
     */
    public static void Reinit()
    {
        // Pending ids are discarded too, so any unapplied ResolveNew* result is lost.
        _credentials.Clear();
        _newCredentials.Clear();

        // previously logged user
        int previousRankId = ValteRixPlayerPrefs.GetInt(RANK_ID_KEY);

        if (previousRankId > 0)
            AddCredential(RANK_ID_KEY, previousRankId.ToString());

        AddCredential(FACEBOOK_ID_KEY, ValteRixPlayerPrefs.GetString(FACEBOOK_ID_KEY));
        AddCredential(GREE_ID_KEY, ValteRixPlayerPrefs.GetString(GREE_ID_KEY));
        AddCredential(GAMECENTER_ID_KEY, ValteRixPlayerPrefs.GetString(GAMECENTER_ID_KEY));
    }

    public static void Update(Dictionary<string, object> list)
    {
        if (list == null)
        {
            return;
        }

        bool wasUpdated = false;

        for (int i = 0; i < _credentialsList.Length; ++i)
        {
            string credentialType = _credentialsList[i];
            // Only fills types absent from memory; an id already held is kept even if the server
            // sends a different one.
            if (list.ContainsKey(credentialType) && !_credentials.ContainsKey(credentialType))
            {
                _credentials[credentialType] = list[credentialType];
                if (string.Equals(credentialType, RANK_ID_KEY))
                {
                    int rankId = 0;
                    // On text that is not an integer, TryParse leaves rankId at 0, e.g. "abc"
                    // stores 0, which Init later treats as no rank id.
                    int.TryParse((string)list[credentialType], out rankId);
                    ValteRixPlayerPrefs.SetInt(RANK_ID_KEY, rankId);
                }
                else
                    ValteRixPlayerPrefs.SetString(credentialType, (string)list[credentialType]);

                wasUpdated = true;
            }
        }

        // Saves once after the loop and only if at least one key was written.
        if (wasUpdated)
            ValteRixPlayerPrefs.Save(useCloud: false);
    }

    public static bool HasRankId()
    {
        return HasCredential(RANK_ID_KEY);
    }

    public static bool HasFacebookId()
    {
        return HasCredential(FACEBOOK_ID_KEY);
    }

    public static bool HasGameCenterId()
    {
        return HasCredential(GAMECENTER_ID_KEY);
    }

    public static bool HasGreeId()
    {
        return HasCredential(GREE_ID_KEY);
    }

    private static bool HasCredential(string cred)
    {
        return Credentials.ContainsKey(cred);
    }

    /*
     * Method to synchronize the local player with credential manager dictionary. If a credential has been removed
     * from the local player, remove it from the credential manager dictionary, but keep the remote one if local
     * player doesn't have a credential yet.
     */ 
    public static void SyncLocalCredentials()
    {
        for (int i = 0; i < _credentialsList.Length; ++i)
        {
            string credentialType = _credentialsList[i];

            // A key gone from storage removes the in-memory id as well.
            if (_credentials.ContainsKey(credentialType) && !ValteRixPlayerPrefs.HasKey(credentialType))
            {
                _credentials.Remove(credentialType);
            }
            else if (!_credentials.ContainsKey(credentialType) && ValteRixPlayerPrefs.HasKey(credentialType))
            {
                if (string.Equals(credentialType, RANK_ID_KEY))
                {
                    // Read back as an int and turned into text so it matches the string form used
                    // elsewhere.
                    _credentials[credentialType] = ValteRixPlayerPrefs.GetInt(credentialType).ToString();
                }
                else
                {
                    _credentials[credentialType] = ValteRixPlayerPrefs.GetString(credentialType);
                }
            }
        }
    }

    private static void AddCredential(string type, string id)
    {
        // Never replaces an existing id, so code that must change an id has to clear or remove it
        // first.
        if (!string.IsNullOrEmpty(id) && !_credentials.ContainsKey(type))
            _credentials[type] = id;
    }

    public static void ResolveNewGameCenterId(string id)
    {
        ResolveNewCredential(GAMECENTER_ID_KEY, id);
    }

    public static void ResolveNewGreeId(string id)
    {
        ResolveNewCredential(GREE_ID_KEY, id);
    }

    public static void ResolveNewFacebookId(string id)
    {
        ResolveNewCredential(FACEBOOK_ID_KEY, id);
    }

    public static void ResolveNewRankId(string id)
    {
        ResolveNewCredential(RANK_ID_KEY, id);
    }

    private static void ResolveNewCredential(string type, string id)
    {
        if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id))
            return;

        // the same credential is already known
        if (_credentials.ContainsKey(type) && object.Equals(_credentials[type], id))
            return;

        // A later call for the same type replaces the earlier pending id.
        _newCredentials[type] = id;

        DataManager.Instance.ApplyNewCredential();
    }

    public static void ApplyNewCredential(string type)
    {
        if (_newCredentials.ContainsKey(type))
        {
            string credential = _newCredentials[type] as string;
            Log("Applying new Credential: " + type + " : " + credential);
            if (type == RANK_ID_KEY)
            {
                // int.Parse needs plain integer text here; e.g. "42" is stored as 42.
                ValteRixPlayerPrefs.SetInt(type, int.Parse(credential));
            }
            else
            {
                ValteRixPlayerPrefs.SetString(type, credential);
            }

            ValteRixPlayerPrefs.Save(useCloud: false);

            // If the type already has an id in Credentials, AddCredential keeps it, so only the
            // stored prefs change until Reinit reloads them.
            AddCredential(type, credential);
        }
    }

    public static void RemoveNewCredential(string type)
    {
        if (_newCredentials.ContainsKey(type))
        {
            _newCredentials.Remove(type);
        }
    }

    public static void LogoutPlugin(string type)
    {
        // Only the Facebook type has a logout action; other types do nothing.
        if (string.Equals(type, FACEBOOK_ID_KEY))
        {
            Log("FB LOGOUT");
            IntegrationFacebook.Logout();
        }
    }
}

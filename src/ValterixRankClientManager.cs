/*
 * Runs rank-server requests on background threads and hands the results to Unity coroutines
 * through a shared synchronized list. Each public coroutine starts a thread that builds a
 * ValterixRankResponse, which connects and handshakes in its constructor. The thread then writes
 * an opcode byte and arguments, reads the reply, disconnects and appends the response to
 * responseList, whether the request succeeded or failed. Meanwhile the coroutine polls once per
 * frame until a response of its type is queued, then ends. The caller then calls getResponse with
 * the same type to take it; responses are matched only by type, so the earliest queued one of that
 * type is returned.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Threading;
using System.Collections.Generic;
using System.Net.Sockets;
using P31RestKit.SimpleJSON;


public class ValterixRankClientManager : MonoBehaviour
{

	/// <summary>
	/// Worker threads add and the main thread scans and removes. The Synchronized wrapper locks
	/// each single call, and scans iterate a ToArray snapshot so that a concurrent Add cannot break
	/// enumeration.
	/// </summary>
	public ArrayList responseList = ArrayList.Synchronized(new ArrayList());

	private static ValterixRankClientManager instance = null;
	/// <summary>
	/// Lazy singleton: the first access creates a new GameObject carrying this component. Only this
	/// getter assigns instance.
	/// </summary>
	public static ValterixRankClientManager Instance {
		get {
			if (instance== null) {
				GameObject go = new GameObject("ValterixRankClientManager");
				go.AddComponent<ValterixRankClientManager>();
				instance=go.GetComponent<ValterixRankClientManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		// Keeps the object, its running polling coroutines and its queued responses alive across
		// scene loads.
		DontDestroyOnLoad(this.gameObject);
	}
	/// <summary>
	/// Looks without removing; any exception while scanning is printed and treated as no match, so
	/// the calling coroutine keeps waiting.
	/// </summary>
	private bool hasResponse(ValterixRankEnums.RankRequestType type){
		try {
			foreach(ValterixRankResponse r in responseList.ToArray())
			{
                if(r.type == type)
				{
					return true;
				}
			}
		}
		catch(Exception e){
			print(e);
		}
		return false;
	}
	
	/// <summary>
	/// Removes and returns the first queued response of the given type, or null when none is
	/// queued.
	/// </summary>
	public ValterixRankResponse getResponse(ValterixRankEnums.RankRequestType type){
		try {
			foreach(ValterixRankResponse r in responseList.ToArray())
			{
                if(r.type == type)
				{
					Debug.Log("Response found");
					responseList.Remove(r);
					return r;
				}
			}
            Debug.Log("Response not found: "+ type);
		}
		catch(Exception e){
			print(e);
		}
		
		return null;
	}
	
	
	public IEnumerator GetRankList(int id, int deltascore, ValterixRankEnums.ScoreType t){
		
		// The blocking socket work runs off the main thread. This coroutine only waits, one frame
		// at a time with no timeout of its own, so it ends only once the worker has queued a
		// response.
		new Thread( () => {getRankList(id,deltascore, t);} ).Start();
		while(!hasResponse(ValterixRankEnums.RankRequestType.GetRankList)){
			
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Opcode 4 sends id and deltaScore as big-endian ints and the score type as one byte. It then
	/// reads season id, league name, points to the next league, days left and total players, then a
	/// one-byte entry count and that many entries.
	/// </summary>
	void getRankList(int id, int deltaScore, ValterixRankEnums.ScoreType t){
        ValterixRankResponse response = new ValterixRankResponse(ValterixRankEnums.RankRequestType.GetRankList);

		// If the connect or handshake failed, the response is queued at once with connectionState
		// failed, so the waiting coroutine still finishes. Check connectionState, since state may
		// not be set on this path.
		if(response.connectionState == ValterixRankEnums.RankStateEnum.failed){
			responseList.Add(response);
			return;
		}
		try {
			response.WriteByte(4);
			response.sendInt(id);
			response.sendInt(deltaScore);
			response.WriteByte((byte) t);
            response.seasonid = response.recieveInt();
            response.LeagueName = response.recieveSmallString();
            response.poitsNextLeague = response.recieveInt();
            response.daysLeft = response.recieveInt();
            response.totalPlayers = response.recieveInt();

			// A one-byte count allows at most 255 entries. Each entry arrives as id, position,
			// nick, points, while ValterixRankEntry takes position, nick, points, id.
			byte rcount= response.ReadByte();
			for(int i=0; i<rcount; i++)
			{
				int playerId=response.recieveInt();
				int position=response.recieveInt();
				string nick=response.recieveSmallString();
				int points=response.recieveInt();
				response.rank.Add(new ValterixRankEntry(position, nick, points, playerId));
			}
			
			response.state=ValterixRankEnums.RankStateEnum.fetched;
			
		}
		catch(Exception ex)
		{
			// Any read or write failure, including end of stream or the 5 second read timeout,
			// marks the request failed; entries read before the failure stay in rank.
			response.state=ValterixRankEnums.RankStateEnum.failed;
			Debug.Log("Error: "+ex.Message);
		}
		
		// Disconnect runs after success and failure alike, and only then is the response queued.
		response.Disconnect();
		responseList.Add(response);
	}

    /// <summary>
    /// Both the response and the wait use the GetRankList type, so the result is taken with
    /// getResponse(GetRankList).
    /// </summary>
    public IEnumerator UpdateBoughtCar(int id, int bestCarID)
    {

        new Thread(() => { updateBoughtCar(id, bestCarID); }).Start();
        while (!hasResponse(ValterixRankEnums.RankRequestType.GetRankList))
        {

            yield return null;
        }

    }

    /// <summary>
    /// Opcode 5 sends the id and the car id as one byte, which keeps only its low 8 bits. It then
    /// reads the same header and entry list as opcode 4.
    /// </summary>
    void updateBoughtCar(int id, int bestCarID)
    {
        ValterixRankResponse response = new ValterixRankResponse(ValterixRankEnums.RankRequestType.GetRankList);

        if (response.connectionState == ValterixRankEnums.RankStateEnum.failed)
        {
            responseList.Add(response);
            return;
        }
        try
        {
            response.WriteByte(5);
            response.sendInt(id);
            response.WriteByte((byte)bestCarID);

            response.seasonid = response.recieveInt();
            response.LeagueName = response.recieveSmallString();
            response.poitsNextLeague = response.recieveInt();
            response.daysLeft = response.recieveInt();
            response.totalPlayers = response.recieveInt();

            byte rcount = response.ReadByte();
            for (int i = 0; i < rcount; i++)
            {
                int playerId = response.recieveInt();
                int position = response.recieveInt();
                string nick = response.recieveSmallString();
                int points = response.recieveInt();
                response.rank.Add(new ValterixRankEntry(position, nick, points, playerId));
            }

            response.state = ValterixRankEnums.RankStateEnum.fetched;

        }
        catch (Exception ex)
        {
            response.state = ValterixRankEnums.RankStateEnum.failed;
            Debug.Log("Error: " + ex.Message);
        }

        response.Disconnect();
        responseList.Add(response);
    }
	/// <summary>
	/// The worker only builds a Test response, whose constructor tries a plain TCP connect for up
	/// to 5 seconds without a handshake, and queues it. Its state is fetched if the connect
	/// succeeded, otherwise failed.
	/// </summary>
	public IEnumerator GetServerAvailability(){
		
		new Thread( () => {getServerAvailability();} ).Start();
		while(!hasResponse(ValterixRankEnums.RankRequestType.Test)){
			
			yield return null;
		}
		
	}
	
	void getServerAvailability(){
        ValterixRankResponse response=new ValterixRankResponse();
		responseList.Add(response);
	}
	public IEnumerator SetMyIDUserPass(string username, string hashedpass, int car)
    {
		
		new Thread( () => {setMyIDUserPass(username,hashedpass, car);} ).Start();
		while(!hasResponse(ValterixRankEnums.RankRequestType.SetMyIDUserPass)){
			
			yield return null;
		}
		
	}
	/// <summary>
	/// Opcode 3 sends the username cut to 127 characters, then the hashed password as a
	/// length-prefixed string, then the car as one byte. The reply is one int id, and a negative
	/// value marks the request failed.
	/// </summary>
	void setMyIDUserPass(string username, string hashedpass, int car){
        ValterixRankResponse response = new ValterixRankResponse(ValterixRankEnums.RankRequestType.SetMyIDUserPass);
		if(response.connectionState==ValterixRankEnums.RankStateEnum.failed){
			responseList.Add(response);
			return;
		}
		try{
			response.WriteByte(3);
			if(username.Length>127){
				username=username.Substring(0,127);
			}
			response.sendSmallString(username);
			response.sendSmallString(hashedpass);
			
			response.WriteByte((byte)car);
			
			response.MyID=response.recieveInt();
			
			if(response.MyID<0){
				response.state=ValterixRankEnums.RankStateEnum.failed;
				
			} else {
				response.state=ValterixRankEnums.RankStateEnum.fetched;
			}
			
		} 
		catch(Exception ex)
		{
			response.state=ValterixRankEnums.RankStateEnum.failed;
			Debug.Log("Error: "+ex.Message);
		}
		response.Disconnect();
		
		responseList.Add(response);
	}

    public IEnumerator GetMyIDUserPass(string username, string hashedpass)
    {

        new Thread(() => { getMyIDUserPass(username, hashedpass); }).Start();
        while (!hasResponse(ValterixRankEnums.RankRequestType.GetMyIDUserPass))
        {

            yield return null;
        }

    }
    /// <summary>
    /// Opcode 2 logs in with username and hashed password, with no truncation and no car, then
    /// reads one int id; a negative id means failure.
    /// </summary>
    void getMyIDUserPass(string username, string hashedpass)
    {
        ValterixRankResponse response = new ValterixRankResponse(ValterixRankEnums.RankRequestType.GetMyIDUserPass);
        if (response.connectionState == ValterixRankEnums.RankStateEnum.failed)
        {
			responseList.Add(response);
            return;
        }
        try
        {
            response.WriteByte(2);

            response.sendSmallString(username);
            response.sendSmallString(hashedpass);

            response.MyID = response.recieveInt();

            if (response.MyID < 0)
            {
                response.state = ValterixRankEnums.RankStateEnum.failed;

            }
            else
            {
                response.state = ValterixRankEnums.RankStateEnum.fetched;
            }

        }
        catch (Exception ex)
        {
            response.state = ValterixRankEnums.RankStateEnum.failed;
            Debug.Log("Error: " + ex.Message);
        }
        response.Disconnect();

        responseList.Add(response);
    }


	
	
	public IEnumerator GetMyIDFace(long pid){
		
		new Thread( () => {getMyIDFace(pid);} ).Start();
		while(!hasResponse(ValterixRankEnums.RankRequestType.GetMyIDFace)){
			
			yield return null;
		}
		
	}
	/// <summary>
	/// Opcode 0 sends the 64-bit id big-endian, then reads the assigned id followed by a username
	/// string.
	/// </summary>
	void getMyIDFace(long pid){
        ValterixRankResponse response=new ValterixRankResponse(ValterixRankEnums.RankRequestType.GetMyIDFace);
		
		if(response.connectionState==ValterixRankEnums.RankStateEnum.failed){
			responseList.Add(response);
			return;
		}
		try{
			
			response.WriteByte(0);
			response.sendLong(pid);
			response.MyID=response.recieveInt();
			
			response.username=response.recieveSmallString();

			Debug.Log("user="+response.username);
			Debug.Log("MyID="+response.MyID);
			
			if(response.MyID<0){
				response.state=ValterixRankEnums.RankStateEnum.failed;
				
			} else {
				response.state=ValterixRankEnums.RankStateEnum.fetched;
			}
			
		}
		catch(Exception ex)
		{
			response.state=ValterixRankEnums.RankStateEnum.failed;
			Debug.Log("Error: "+ex.Message);
		}
		response.Disconnect();
		
		responseList.Add(response);
		
	}
	
	public IEnumerator SetMyIDFace(long pid, string user, int car){
		
		new Thread( () => {setMyIDFace(pid, user, car);} ).Start();
		while(!hasResponse(ValterixRankEnums.RankRequestType.SetMyIDFace)){
			
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Opcode 1 works like opcode 3 but identifies the player by the 64-bit id; user is cut to 127
	/// characters before sending.
	/// </summary>
	void setMyIDFace(long pid, string user, int car){
        ValterixRankResponse response = new ValterixRankResponse(ValterixRankEnums.RankRequestType.SetMyIDFace);
		if(response.connectionState==ValterixRankEnums.RankStateEnum.failed){
			responseList.Add(response);
			return;
		}
		try{
			
			
			if(user.Length>127){
				user=user.Substring(0,127);
			}
			
			response.WriteByte(1);
			response.sendLong(pid);
			response.sendSmallString(user);
			
			response.WriteByte((byte)car);
			
			response.MyID=response.recieveInt();
			
			if(response.MyID<0){
				response.state=ValterixRankEnums.RankStateEnum.failed;
				
			} else {
				response.state=ValterixRankEnums.RankStateEnum.fetched;
			}
			
		} 
		catch(Exception ex)
		{
			response.state=ValterixRankEnums.RankStateEnum.failed;
			Debug.Log("Error: "+ex.Message);
		}
		response.Disconnect();
		print("myid="+response.MyID);
		Debug.Log("response recieved");
		responseList.Add(response);
	}
	
	
	public IEnumerator SetMyIDCloud(string cloud, string user, int car){
		
		new Thread( () => {setMyIDCloud(cloud, user, car);} ).Start();
		while(!hasResponse(ValterixRankEnums.RankRequestType.SetMyIDCloud)){
			
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Opcode 7 sends the cloud id string, the user cut to 127 characters and the car byte, then
	/// reads one int id.
	/// </summary>
	void setMyIDCloud(string cloud, string user, int car){
        ValterixRankResponse response = new ValterixRankResponse(ValterixRankEnums.RankRequestType.SetMyIDCloud);
		
		if(response.connectionState==ValterixRankEnums.RankStateEnum.failed){
			responseList.Add(response);
			return;
		}
		
		if(user.Length>127){
			user=user.Substring(0,127);
		}
		try{
			
			response.WriteByte(7);
			response.sendSmallString(cloud);
			response.sendSmallString(user);
			
			response.WriteByte((byte)car);
			
			response.MyID=response.recieveInt();
			
			if(response.MyID<0){
				response.state=ValterixRankEnums.RankStateEnum.failed;
				
			} else {
				response.state=ValterixRankEnums.RankStateEnum.fetched;
			}
			
		} 
		catch(Exception ex)
		{
			response.state=ValterixRankEnums.RankStateEnum.failed;
			Debug.Log("Socket Error: "+ex.Message);
		}
		response.Disconnect();
		print("myid="+response.MyID);
		Debug.Log("response recieved: "+response.type);
		responseList.Add(response);
	}
	
	
	public IEnumerator GetMyIDCloud(string cloud){
		
		new Thread( () => {getMyIDCloud(cloud);} ).Start();
		while(!hasResponse(ValterixRankEnums.RankRequestType.GetMyIDCloud)){
			
			yield return null;
		}
		
	}
	/// <summary>
	/// Opcode 6 sends the cloud id string, then reads the id and the username, as opcode 0 does.
	/// </summary>
	void getMyIDCloud(string cloud){
        ValterixRankResponse response=new ValterixRankResponse(ValterixRankEnums.RankRequestType.GetMyIDCloud);
		
		if(response.connectionState==ValterixRankEnums.RankStateEnum.failed){
			responseList.Add(response);
			return;
		}
		try{
			
			response.WriteByte(6);
			response.sendSmallString(cloud);
			response.MyID=response.recieveInt();
			
			response.username=response.recieveSmallString();
			
			Debug.Log("user="+response.username);
			Debug.Log("MyID="+response.MyID);
			
			if(response.MyID<0){
				response.state=ValterixRankEnums.RankStateEnum.failed;
				
			} else {
				response.state=ValterixRankEnums.RankStateEnum.fetched;
			}
			
		}
		catch(Exception ex)
		{
			Debug.Log("Socket Error: "+ex.Message);
			response.state=ValterixRankEnums.RankStateEnum.failed;
		}
		response.Disconnect();
		
		responseList.Add(response);
		
	}
}

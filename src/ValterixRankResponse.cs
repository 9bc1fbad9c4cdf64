/*
 * Holds one rank-server connection and the data read back through it. The request-type constructor
 * connects with a 10 second wait, performs a handshake and leaves the stream open for the caller's
 * request. The parameterless constructor only tests whether a TCP connect succeeds within 5
 * seconds, then closes it. Callers read and write through the byte, int, long and string helpers,
 * which use big-endian integers and one byte per character, and call Disconnect when done.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;

public class ValterixRankResponse{
	/// <summary>
	/// Outcome of the connect and handshake; state is the outcome of the request that follows.
	/// </summary>
	public ValterixRankEnums.RankStateEnum connectionState;
	public TcpClient client;
	
	public ValterixRankEnums.RankStateEnum state; 
	
	public int MyID=-1; //when registering self
	
	/// <summary>
	/// A value of -1 marks a field the reply has not filled.
	/// </summary>
	public int seasonid=-1;
	
	public int poitsNextLeague=-1;
	public int daysLeft=-1;
	public int totalPlayers=-1;
	public string username;
	public string LeagueName;
	public ValterixRankEnums.RankRequestType type;
	
	//Rank
	public List<ValterixRankEntry> rank=new List<ValterixRankEntry>();
	NetworkStream stream;
	
	public string RankServerAddress = ValterixSettings.rankServerAddress;
    public int RankServerPort = ValterixSettings.rankServerPort;
	
	
	public ValterixRankResponse(){
		type=ValterixRankEnums.RankRequestType.Test;
		connectionState=ValterixRankEnums.RankStateEnum.trying;
		
		client = new TcpClient();
		IAsyncResult ar = client.BeginConnect(RankServerAddress, RankServerPort, null, null);
        // Waits up to 5000 ms; if the connect has not completed by then, Connected is false and
        // the test counts as failed.
        ar.AsyncWaitHandle.WaitOne(5000, true);

		if(client.Connected){
			Debug.Log("Test Connected");
			connectionState=ValterixRankEnums.RankStateEnum.fetched;
			state=ValterixRankEnums.RankStateEnum.fetched;
			client.Close();
			client=null;
			
		} else {
			Debug.Log("Connection failed");
			connectionState=ValterixRankEnums.RankStateEnum.failed;
			state=ValterixRankEnums.RankStateEnum.failed;
			client.Close();
			client=null;
		}
	}

    public ValterixRankResponse(ValterixRankEnums.RankRequestType type){
		this.type=type;
		connectionState=ValterixRankEnums.RankStateEnum.trying;
		
		client = new TcpClient();
		IAsyncResult ar = client.BeginConnect(RankServerAddress, RankServerPort, null, null);
		
		// Waits up to 10 seconds; on timeout the else branch sets connectionState to failed but
		// leaves state unset.
		ar.AsyncWaitHandle.WaitOne(10000, true);

		
		if(client.Connected){
			
			try{
				client.EndConnect(ar);
				Debug.Log("Connected");
				stream = client.GetStream();
				
				// From here on, ReadByte throws if the server sends nothing for 5 seconds.
				stream.ReadTimeout=5000;

				//char[8] expected from server
				WriteByte(1);

				// After the opening byte 1, the server sends 8 bytes, each taken as one character.
				// A fixed suffix is appended, and the MD5 hex of the result (32 ASCII characters,
				// so 32 bytes) is sent back.
				string shandshake = string.Empty;
				for(int i = 0; i < 8; i++){

					shandshake += (char) ReadByte();
					
				}

				shandshake += "HANDSHAKE_SECRET_PLACEHOLDER";
				shandshake = Md5Hex(shandshake);

			    byte[] handshake = Encoding.UTF8.GetBytes(shandshake);

				
				for(int i=0; i<32; i++) {

					WriteByte(handshake[i]);
					
				}
				
				// Any reply other than 1 is a refusal: the socket is closed and both states are
				// set to failed.
				if(ReadByte() == 1) {

					Debug.Log("Handshake accepted");
					connectionState=ValterixRankEnums.RankStateEnum.fetched;
					return;
				}

			    Debug.Log("Handshake refused");				
				Disconnect();
				connectionState=ValterixRankEnums.RankStateEnum.failed;
				state=ValterixRankEnums.RankStateEnum.failed;
				
			} catch(System.Exception ex)
			{
				Debug.Log("Valterix Rank Response Error: "+ex.Message);				
				Disconnect();
				connectionState=ValterixRankEnums.RankStateEnum.failed;
				state=ValterixRankEnums.RankStateEnum.failed;
			}
			
			
		} else {
			Debug.Log("Connection failed");
			connectionState=ValterixRankEnums.RankStateEnum.failed;
			client.Close();
			client=null;

		}
		
	}
	public bool isConnected(){
		return client!=null && client.Connected;
	}
	
	/// <summary>
	/// Hashes the UTF-8 bytes and writes each hash byte as two lowercase hex digits, giving 32
	/// characters.
	/// </summary>
	public static string Md5Hex(string data) {
		System.Security.Cryptography.MD5CryptoServiceProvider md5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
		
		byte[] hashedDataBytes = md5Hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(data));
		
		System.Text.StringBuilder hashedDataStringBuilder = new System.Text.StringBuilder ();
		
		foreach (byte hashByte in hashedDataBytes) {
			hashedDataStringBuilder.Append (hashByte.ToString("x2"));
		}

		return hashedDataStringBuilder.ToString ();
	}
	public void WriteByte(byte b){
		stream.WriteByte(b);
	}
	/// <summary>
	/// The stream returns -1 at end of data; that becomes an EndOfStreamException, so the callers'
	/// catch blocks mark the request failed.
	/// </summary>
	public byte ReadByte(){
		int b = stream.ReadByte();
		if(b < 0)
			throw new System.IO.EndOfStreamException();
		return (byte)b;
	}
	
	/// <summary>
	/// Sends the length as a 4-byte big-endian int, then one byte per char.
	/// </summary>
	public void sendBigString(string s){
		sendInt(s.Length);
		for(int i=0; i<s.Length; i++){
			WriteByte( (byte)s[i]);
		}
		
	}
	/// <summary>
	/// The one-byte length wraps above 255, and each char keeps only its low 8 bits, so only
	/// characters up to U+00FF arrive unchanged.
	/// </summary>
	public void sendSmallString(string s){
		WriteByte((byte)s.Length);
		for(int i=0; i<s.Length; i++){
			WriteByte( (byte)s[i]);
		}

	}	
	/// <summary>
	/// Reads a length byte from 0 to 255, then that many bytes, each becoming the char of the same
	/// value.
	/// </summary>
	public string recieveSmallString(){
		byte size= ReadByte();
		string s=string.Empty;
		for(int i=0; i<size; i++){
			s+=(char) ReadByte() ;
		}	
		return s;
	}	
	public void sendInt(int i){
		byte[] value = IntToBytes(i);
		WriteByte(value[0]);
		WriteByte(value[1]);
		WriteByte(value[2]);
		WriteByte(value[3]);
	}
	
	public int recieveInt(){
		
		// Assembles four bytes, most significant first; e.g. 00 00 01 02 gives 258, and a first
		// byte of 0x80 or above gives a negative int.
		int index=ReadByte() << (8 * 3);
		index|=ReadByte() << (8 * 2);
		index|=ReadByte() << (8 * 1);
		index|=ReadByte();
		return index;
	}
	
	public void sendLong(long i){
		byte[] value = LongToBytes(i);
		WriteByte(value[0]);
		WriteByte(value[1]);
		WriteByte(value[2]);
		WriteByte(value[3]);
		WriteByte(value[4]);
		WriteByte(value[5]);
		WriteByte(value[6]);
		WriteByte(value[7]);
	}
	
	
	
	/// <summary>
	/// A second call finds client already null and only assigns null again.
	/// </summary>
	public void Disconnect(){
		if(client!=null) {
			client.Close();
		}
		client=null;
	}
	
	public byte[] StringToBytes(string txt)
	{
		return Encoding.UTF8.GetBytes(txt);
	}
	
	/// <summary>
	/// BitConverter uses machine byte order, so reversing on little-endian hosts yields big-endian;
	/// e.g. 258 becomes 00 00 01 02.
	/// </summary>
	public byte[] IntToBytes(int i)
	{
		byte[]intBytes = System.BitConverter.GetBytes(i);
		if (System.BitConverter.IsLittleEndian){
			System.Array.Reverse(intBytes);

		}
		return intBytes;
	}
	
	public byte[] LongToBytes(long i)
	{
		byte[]intBytes = System.BitConverter.GetBytes(i);
		if (System.BitConverter.IsLittleEndian){
			System.Array.Reverse(intBytes);

		}
		return intBytes;
	}
	
	/// <summary>
	/// Returns the entry whose id equals the stored rankid preference, or null when no entry
	/// matches.
	/// </summary>
	public ValterixRankEntry GetMyEntry(){
		
		return rank.Find(delegate(ValterixRankEntry s){
			return s.id==ValteRixPlayerPrefs.GetInt("rankid"); 
			
		});
	}
}

// Stand-in for the Photon client library (ExitGames.Client.Photon) and PUN's NetworkingPeer. An
// event this client raises goes to the other clients, which a test plays: it is recorded in
// raisedEvents, where the test reads it. An event of another client reaches this one through
// OnEvent, which hands it to the scripts listening on PhotonNetwork.OnEventCall.
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Lite;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        /// <summary>The server time is the simulated clock (PhotonNetwork.time), so there is nothing to fetch.</summary>
        public void FetchServerTimestamp()
        {
        }
    }
}

namespace ExitGames.Client.Photon.Lite
{
    public enum EventCaching : byte
    {
        DoNotCache = 0,
        AddToRoomCacheGlobal = 5
    }

    public enum ReceiverGroup : byte
    {
        Others = 0
    }
}

public class NetworkingPeer : PhotonPeer
{
    /// <summary>Stand-in only: one event raised in a room.</summary>
    public class RaisedEvent
    {
        public readonly byte eventCode;
        public readonly Hashtable content;
        public readonly EventCaching cache;
        public readonly ReceiverGroup receivers;

        public RaisedEvent(byte eventCode, Hashtable content, EventCaching cache, ReceiverGroup receivers)
        {
            this.eventCode = eventCode;
            this.content = content;
            this.cache = cache;
            this.receivers = receivers;
        }
    }

    /// <summary>Stand-in only: the events raised since the last PhotonNetwork.Reset, oldest first.</summary>
    public readonly List<RaisedEvent> raisedEvents = new List<RaisedEvent>();

    /// <summary>An event can be raised only in a room; the content is copied as it is sent.</summary>
    public bool OpRaiseEvent(byte eventCode, Hashtable customEventContent, bool sendReliable, byte channelId, EventCaching cache, ReceiverGroup receivers)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogError("OpRaiseEvent(" + eventCode + ") failed. The client is not in a room.");
            return false;
        }
        Hashtable content = customEventContent == null ? null : new Hashtable(customEventContent);
        raisedEvents.Add(new RaisedEvent(eventCode, content, cache, receivers));
        return true;
    }

    /// <summary>A custom event (code below 200) of another client arrives.</summary>
    internal void OnEvent(byte eventCode, Hashtable content, int senderId)
    {
        if (PhotonNetwork.OnEventCall != null)
        {
            PhotonNetwork.OnEventCall(eventCode, content, senderId);
        }
    }
}

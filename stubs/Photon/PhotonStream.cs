// Stand-in for Photon Unity Networking (classic PUN): PhotonStream, the values a view's
// OnPhotonSerializeView writes or reads, in order.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the values as a queue in their order; unlike PUN, ToArray here returns only the values not
/// yet read rather than all of them.
/// </summary>
public class PhotonStream
{
    private readonly bool write;
    private readonly Queue<object> data;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new Queue<object>() : new Queue<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to this stream as it's not in writing mode.");
            return;
        }
        data.Enqueue(obj);
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream as it's in writing mode.");
            return null;
        }
        return data.Dequeue();
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}

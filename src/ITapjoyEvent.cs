/// <summary>
/// Callbacks for a sent Tapjoy event: success, with content availability, or failure, with an
/// error.
/// </summary>
public interface ITapjoyEvent
{
	void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
	
	void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
}

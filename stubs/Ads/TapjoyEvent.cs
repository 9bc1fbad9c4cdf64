// Stand-in for the Tapjoy SDK's TapjoyEvent: src names it only as a parameter type (ITapjoyEvent.cs).
public class TapjoyEvent
{
}

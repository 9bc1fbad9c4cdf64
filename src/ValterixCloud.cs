/*
 * The client of the studio's cloud save. The build uses it only for the player's anonymous cloud
 * id, the default rank name being "guest_" + Id. The id is the one the cloud handed out at its
 * first start, kept in the pref "AnonymousId"; it is empty while none was given.
 */
public class ValterixCloud
{
    private static ValterixCloud instance;

    public static ValterixCloud Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ValterixCloud();
            }
            return instance;
        }
    }

    public string Id
    {
        get { return ValteRixPlayerPrefs.GetString("AnonymousId", string.Empty); }
    }
}

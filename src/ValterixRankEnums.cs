/*
 * Holds the request kinds used to match queued rank responses, the connection and request states,
 * and the score type sent as one byte.
 */
using System;

public class ValterixRankEnums
{
    public enum RankRequestType
    {
		none,
        Test,
        GetRankList,
        SetMyIDUserPass,
        GetMyIDUserPass,
        GetMyIDFace,
        SetMyIDFace,
		SetMyIDCloud,
        GetMyIDCloud
    }

    public enum RankStateEnum
    {
		none,
        trying,
		fetched,
		failed
    }
	public enum ScoreType
	{
		Normal,
		Random
		
	}
}

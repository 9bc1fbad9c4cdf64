/*
 * Schedules local notifications for the game and sets up push notifications. The public overload
 * builds a boss-themed message from the boss index and the number of races still needed, or uses a
 * generic message when the index is negative. The private overload clears earlier local
 * notifications and schedules the message for 20:00, seven days from today.
 */
using UnityEngine;
using System;

public class IntegrationNotifications
{
    public static void InitPush()
    {
        Notifications.InitPushNotifications(ValterixSettings.pushServerUrl, "roadpush");
    }

    public static void ScheduleSingleLocalNotification(int currentBossIndex, int racesToWin)
    {
        string message;
        
        if (currentBossIndex >= 0)
        {
            string bossName = string.Empty;
            Gender bossGender = Gender.UNKNOWN;

			// Indexes 0–4 map to named bosses; any other non-negative index leaves the name empty
			// and the gender UNKNOWN, which later picks "him".
			switch (currentBossIndex)
			{
            case 0:
                bossName = "Carjacker";
                bossGender = Gender.MALE;
                break;
            case 1:
                bossName = "Butcher";
                bossGender = Gender.MALE;
                break;
            case 2:
                bossName = "Wraith";
                bossGender = Gender.FEMALE;
                break;
            case 3:
                bossName = "Vindicator";
                bossGender = Gender.MALE;
                break;
            case 4:
                bossName = "Thunder God";
                bossGender = Gender.MALE;
                break;
			}

            // With zero or fewer races left the text asks the player to beat the boss; otherwise
            // it counts down the races, so [X] only appears in the second template.
            if (racesToWin <= 0)
            {
                message = "Double cash in the next 24 hours! [BOSS] has taken over and savaged our road! Step up and crush [PRONOUN].";
            }
            else
            {
                message = "Double cash in the next 24 hours! [BOSS] has taken over and savaged our road! Step up and win the next [X] race[S_OR_NOT]!";
            }

            message = message.Replace("[BOSS]", bossName);
            message = message.Replace("[X]", racesToWin.ToString());
            // Gives "race" for exactly one race and "races" for any other count, including zero.
            message = message.Replace("[S_OR_NOT]", racesToWin == 1 ? string.Empty : "s");
            message = message.Replace("[PRONOUN]", bossGender == Gender.FEMALE ? "her" : "him");
        }
        else
        {
            message = "Get double cash within the next 24 hours!";
        }
        ScheduleSingleLocalNotification(message);
    }

    private static void ScheduleSingleLocalNotification(string message)
    {
        // Removes earlier local notifications first so that only one is ever pending.
        Notifications.UnregisterLocalNotifications();

        DateTime now = DateTime.Now;
        DateTime match = new DateTime(now.Year, now.Month, now.Day, 20, 0, 0);

        // Adds the distance to today's 20:00 onto seven days. At 18:00 the offset is 7 d 2 h
        // (612000 s); at 21:00 it is 7 d − 1 h. Either way it lands at 20:00 on the day seven days
        // ahead.
        TimeSpan offset = new TimeSpan(7, 0, 0, 0) + (match - now);

        Notifications.ScheduleLocalNotification(
            "Race!",
            message,
            string.Empty,
            (int)offset.TotalSeconds,
            "BON50"
            );
    }

}

/*
 * Checks that the preloader sets up push registration from the settings, and how the career
 * schedules its single local notification.
 */
using UnityEngine;
using Xunit;

public class NotificationsTests
{
    [Fact]
    public void TheStartRegistersForPushAtTheSettingsAddress()
    {
        World.Fresh();
        Scenes.PreLoader();
        // The preloader gets 60 frames to finish.
        Assert.True(HostLoop.RunUntil(() => Preloader.finished, 60));

        Assert.Equal(ValterixSettings.pushServerUrl, Notifications.PushServerUrl);
        Assert.StartsWith("http://127.0.0.1:", Notifications.PushServerUrl);
        Assert.Equal("roadpush", Notifications.PushAppName);
    }

    [Fact]
    public void TheCareerKeepsOneDoubleCashNotificationNamingTheCurrentBoss()
    {
        World.Fresh();
        IntegrationNotifications.ScheduleSingleLocalNotification(2, 1);
        // The second call replaces the first, so only one notification stays scheduled.
        IntegrationNotifications.ScheduleSingleLocalNotification(4, 0);

        Notifications.LocalNotification kept = Assert.Single(Notifications.Scheduled);
        Assert.Equal("Race!", kept.title);
        Assert.Equal("BON50", kept.tag);
        Assert.Equal("Double cash in the next 24 hours! Thunder God has taken over and savaged our road! Step up and crush him.", kept.text);
        // Between six and eight days ahead, at 86400 seconds a day.
        Assert.InRange(kept.seconds, 6 * 86400, 8 * 86400);

        IntegrationNotifications.ScheduleSingleLocalNotification(2, 3);
        Assert.EndsWith("Wraith has taken over and savaged our road! Step up and win the next 3 races!", Notifications.Scheduled[0].text);
        // Arguments of -1 give the generic text, which names no boss.
        IntegrationNotifications.ScheduleSingleLocalNotification(-1, -1);
        Assert.Equal("Get double cash within the next 24 hours!", Notifications.Scheduled[0].text);
    }
}

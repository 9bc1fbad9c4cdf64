/*
 * Shares by email: opens the player's mail app (a mailto: link) with a message holding the
 * player's redeem code or a track time. The texts are the localized Email* messages.
 */
using System;
using UnityEngine;

public static class IntegrationEmail
{
    public static void SendCode()
    {
        string redeemCode = ValteRixPlayerPrefs.GetString("my_redemption_code", string.Empty);
        if (redeemCode.Length != 8)
        {
            Debug.Log("[EMAIL] No redeem code to send yet");
            return;
        }

        string body = Localization.get(Messages.EmailBodyCode1)
            .Replace("[code]", redeemCode)
            .Replace("[cash]", ValterixInvitationManager.moneyForInviteOrRedemption.ToString());
        SendMail(Localization.get(Messages.EmailSubjectCode), body);
    }

    public static void SendScore(string level, string time)
    {
        Messages[] lines = { Messages.EmailBody1, Messages.EmailBody2, Messages.EmailBody3,
                             Messages.EmailBody4, Messages.EmailBody5, Messages.EmailBody6 };
        string[] texts = new string[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            texts[i] = Localization.get(lines[i]).Replace("[level]", level).Replace("[time]", time);
        }
        string body = string.Join("\n", texts);
        SendMail(Localization.get(Messages.EmailSubject), body);
    }

    private static void SendMail(string subject, string body)
    {
        Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
    }
}

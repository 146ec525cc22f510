/*
 * Shows a running date and time stamp, down to hundredths of a second, on a UILabel, followed by a
 * fixed coloured caption. OnEnable reads the clock once and seeds a seconds counter measured from
 * GameManager's EpochStart. Update then advances that counter from unscaled frame time and
 * reformats only the hour, minute or second pieces that changed. Even frames rebuild the string
 * and odd frames push it to the label, so each new value appears one frame after it is built.
 */
using System;
using UnityEngine;

/// <summary>
/// Handles the CCTV camera label timestamp update
/// This used to update every second, but that was causing significant GC and LayoutRebuild calls,
/// so it now updates every other frame (whenever a tiny amount of deltaTime gets calculated)
/// </summary>
public class CCTVCamTimeLabelUpdate : MonoBehaviour
{
    // Generic
    private UILabel SelfLabel;

    // Caching
    private string CachedStringStart;
    private string CachedFullString;
    private int CachedHour;
    private string CachedHourString;
    private int CachedMinute;
    private string CachedMinuteString;
    private int CachedSecond;
    private string CachedSecondString;

    // Time
    private int UnixTime;
    /// <summary>
    /// Holds the fraction of a second not yet folded into UnixTime. It is below 1 after every even
    /// frame, and it also supplies the two-digit hundredths.
    /// </summary>
    private float SecondsSinceUnixUpdate;

    // Optimization
    private string FullString;

    private void Awake()
    {
        SelfLabel = GetComponent<UILabel>();
    }

    private void OnEnable()
    {
        // Whole seconds since EpochStart; the cast drops the fractional part.
        UnixTime = (int)DateTime.Now.Subtract(GameManager.Instance.EpochStart).TotalSeconds;

        DateTime TimeNow = DateTime.Now;

        CachedHour = TimeNow.Hour;
        CachedHourString = CachedHour.ToString("00");

        CachedMinute = TimeNow.Minute;
        CachedMinuteString = CachedMinute.ToString("00");

        CachedSecond = TimeNow.Second;
        CachedSecondString = CachedSecond.ToString("00");

        CachedStringStart = TimeNow.Day.ToString("00") + "/" + TimeNow.Month.ToString("00") + "/" + TimeNow.Year.ToString("0000") + " ";
        CachedFullString = CachedStringStart + CachedHourString + ":" + CachedMinuteString + ":" + CachedSecondString + ":";

        // SecondsSinceUnixUpdate is not reset here, so the first hundredths value uses whatever
        // fraction was left over from before.
        FullString = CachedFullString + (Mathf.FloorToInt(SecondsSinceUnixUpdate * 100f).ToString("00")) + "\n" + "[FFFF00]" + "四号闭路监控" + "[-]";
    }

    private void Update()
    {
        SecondsSinceUnixUpdate += Time.unscaledDeltaTime;

        if (Time.frameCount % 2 == 0)
        {
            // This is a loop rather than an if so that a long hitch catches up: a 2.3 s backlog
            // advances UnixTime by 2 and leaves 0.3.
            while (SecondsSinceUnixUpdate >= 1f)
            {
                SecondsSinceUnixUpdate -= 1f;
                UnixTime += 1;

                // Worked example: UnixTime 90061 gives hour (90061 / 3600) % 24 = 1, minute (90061
                // / 60) % 60 = 1 and second 90061 % 60 = 1.
                int NewHour = (UnixTime / (60 * 60)) % 24;
                if (CachedHour != NewHour)
                {
                    CachedHour = NewHour;
                    CachedHourString = CachedHour.ToString("00");

                    // Past midnight the date moves on too.
                    if (CachedHour == 0)
                    {
                        DateTime TimeNow = GameManager.Instance.EpochStart.AddSeconds(UnixTime);
                        CachedStringStart = TimeNow.Day.ToString("00") + "/" + TimeNow.Month.ToString("00") + "/" + TimeNow.Year.ToString("0000") + " ";
                    }
                }

                int NewMinute = ((UnixTime / 60) % 60);
                if (CachedMinute != NewMinute)
                {
                    CachedMinute = NewMinute;
                    CachedMinuteString = CachedMinute.ToString("00");
                }

                int NewSecond = (UnixTime % 60);
                if (CachedSecond != NewSecond)
                {
                    CachedSecond = NewSecond;
                    CachedSecondString = CachedSecond.ToString("00");
                }

                CachedFullString = CachedStringStart + CachedHourString + ":" + CachedMinuteString + ":" + CachedSecondString + ":";
            }

            // The hundredths come from flooring the leftover fraction times 100. For example,
            // 0.437 s gives 43, padded to two digits.
            FullString = CachedFullString + (Mathf.FloorToInt((SecondsSinceUnixUpdate * 100f))).ToString("00") + "\n" + "[FFFF00]" + "四号闭路监控" + "[-]";
        }
        else
        {
            // Workaround due to weird asset bug regarding dynamic font usage + anchoring + drawcalls
            SelfLabel.text = FullString;
        }
    }
}

/*
 * Serializable logger display options: visibility, line limit, spacing, font size and repeat
 * cut-off.
 */
using UnityEngine;

[System.Serializable]
public class LoggerSettings
{
    public bool StartHidden = false;
    public bool AllowReopen = true;
    public int MaxLinesVisible = 20;
    public float LabelSpacing = 4.0f;
    public int FontSize = 18;
    public int RepeatedMessageCutOff = 5;
}

/*
 * Serializable data that holds a tip's message and sprite strings.
 */
using UnityEngine;

[System.Serializable]
public class Tip
{
    public string TipMessage;
    public string TipSprite;
}

/*
 * Inspector-set entry for one navigable menu option: sprite or texture, handler, and remembered
 * default colour.
 */
using System;

using UnityEngine;

[Serializable]
public class ScreenButtons
{
    public UISprite ButtonSprite;
    public ButtonHandler ButtonEvent;
    public bool IsTurnSensitivity;
    public UITexture IASTexture;
    public IAS_Handler IASHandler;

    public Color DefaultColor
    {
        get;
        set;
    }
}

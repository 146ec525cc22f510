/*
 * Each time the loading screen object is enabled, picks a random Tip and shows its message and
 * sprite. The sprite's aspect ratio is then set from its padded size.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Sets the loading screen's tip to a random value from a list of possible tips and images.
/// </summary>
public class RandomTipGenerator : MonoBehaviour
{
    public UILabel TipLabel;
    public UISprite TipSprite;
    public List<Tip> TipList = new List<Tip>();

    /// <summary>
    /// When we enable this object, generate a new tip
    /// </summary>
    private void OnEnable()
    {
        // TipList must hold at least one tip for this index to exist.
        Tip GeneratedTip = TipList[Random.Range(0, TipList.Count)];
        TipLabel.text = GeneratedTip.TipMessage.Replace(@"\n", "\n");
        TipSprite.spriteName = GeneratedTip.TipSprite;

        UISpriteData CurSprite = TipSprite.GetAtlasSprite();
        // Padding counts, so a 100 by 50 sprite with 10 padding on every side gives 120 / 70.
        TipSprite.aspectRatio = ((float)CurSprite.width + CurSprite.paddingLeft + CurSprite.paddingRight) / ((float)CurSprite.height + CurSprite.paddingTop + CurSprite.paddingBottom);
        TipSprite.ResetAndUpdateAnchors();
    }
}

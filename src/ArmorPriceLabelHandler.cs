using UnityEngine;

public class ArmorPriceLabelHandler : MonoBehaviour
{
    private UILabel SelfLabel;

    private void Awake()
    {
        // This returns the UI label component attached to this object in Unity component field I made.
        SelfLabel = GetComponent<UILabel>();
    }

    private void OnEnable()
    {
        // Setting the text of label to this (e.g. 2,000 ￥).
        SelfLabel.text = GameManager.Instance.GetArmorPrice().ToString("N0") + " ￥";
    }
}

using UnityEngine;

/// <summary>
/// The camera sensitivity bar on the Options screen: an empty bar is 10, a full one 30. Dragged by
/// touch or moved by the controller's turn axis, it is committed when Options closes.
/// </summary>
public class SensitivityBarHandler : MonoBehaviour
{
    public static SensitivityBarHandler Instance;

    // The bar's fill; its right anchor follows the value (0 to 1), as the shop's rating bars do
    public UIWidget InnerBar;

    // Bar change per dragged pixel, and per second of a full controller turn
    public float DragSpeed = 0.005f;
    public float ControllerSpeed = 0.5f;

    private float Value;

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    void OnEnable()
    {
        SetValue(Mathf.InverseLerp(10f, 30f, GameManager.Instance.RotationSensitivity));
    }

    private void OnDrag(Vector2 Delta)
    {
        SetValue(Value + Delta.x * DragSpeed);
    }

    /// <summary>
    /// Moves the bar from the controller's turn axis (-1 to 1). Unscaled time, as Options may be
    /// opened from the paused game.
    /// </summary>
    public void ForceChangeProgressBar(float TurnAxis)
    {
        SetValue(Value + TurnAxis * ControllerSpeed * Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Commits the bar to GameManager and the saved settings.
    /// </summary>
    public void OnProgressBarFinished()
    {
        GameManager.Instance.RotationSensitivity = Mathf.Lerp(10f, 30f, Value);
        SaveDataManager.Instance.PlayerSettings.RotationSensitivity = GameManager.Instance.RotationSensitivity;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
    }

    private void SetValue(float NewValue)
    {
        Value = Mathf.Clamp01(NewValue);
        InnerBar.rightAnchor.Set(Value, 0);
        InnerBar.ResetAndUpdateAnchors();
    }
}

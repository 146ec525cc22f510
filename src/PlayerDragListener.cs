/*
 * Turns drag, double-click and scroll events on this object, plus controller input each frame,
 * into camera or player turning. In vehicle mode a drag orbits the camera, and a drag with exactly
 * two touches on this object zooms; on foot a drag turns the player. LastPinchDistance and
 * LastFramePinch carry a pinch from one drag call to the next. A drag end or any non-pinch drag
 * clears the flag, so zoom never starts from a stale distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDragListener : MonoBehaviour {
    public static PlayerDragListener Instance;

    float LastPinchDistance;
    bool LastFramePinch;

    void Awake() {
        // Keeps the first instance as the shared one; later copies leave it unchanged.
        Instance = Instance == null ? this : Instance;
    }

    public void ExtDrag(Vector2 Delta) {
        OnDrag(Delta);
    }
    public void ExtDragEnd() {
        OnDragEnd();
    }
    void OnDrag(Vector2 Delta) {
        if(GameManager.Instance.IsInVehicleMode) {
            List<UICamera.MouseOrTouch> Touches = UICamera.activeTouches;
            int TouchesOnThis = 0;
            List<Vector2> FingersOnThis = new List<Vector2>();
            for(int i = 0; i < Touches.Count; i++) {
                UICamera.MouseOrTouch CurTouch = Touches[i];
                if(CurTouch.dragStarted && CurTouch.current == gameObject) {
                    TouchesOnThis++;
                    FingersOnThis.Add(CurTouch.pos);
                }
            }
            // Any touch count other than two, including zero, is handled as an orbit drag.
            if (TouchesOnThis != 2) {
                CameraManager.Instance.MoveAngleDelta(-Delta.x / 360f);
                CameraManager.Instance.MoveHeightDelta(Delta.y / 180f);
                LastFramePinch = false;
            } else {
                float CurPinchDistance = Vector2.Distance(FingersOnThis[0], FingersOnThis[1]);
                if (LastFramePinch) {
                    // Spreading the fingers makes the delta negative, e.g. from 200 to 250 px
                    // gives (200 - 250) / 100 = -0.5 zoom.
                    CameraManager.Instance.MoveZoomDelta((LastPinchDistance - CurPinchDistance) / 100f);
                }
                LastPinchDistance = CurPinchDistance;
                LastFramePinch = true;
            }
        } else {
            GameManager.Instance.Player.SetWantedRotationPlayer(Delta);
        }
    }
    void OnDoubleClick() {
        if(GameManager.Instance.IsInVehicleMode) {
            CameraManager.Instance.ResetManualCameraMovement(true);
        } else {
            PlayerManager.Instance.AttackWeapon();
        }
    }
    void OnScroll(float Delta) {
        CameraManager.Instance.MoveZoomDelta(Delta / 10f);
    }
    void OnDragEnd() {
        LastFramePinch = false;
    }

    void Update() {
        if(InputManager.Instance.IsControllerActive && ScreenManager.Instance.IsIngame()) {
            Vector2 TouchDelta = Vector2.zero;
            // On foot with a keyboard, the rotation axes turn the player at 25 times the input.
            // Otherwise the right stick orbits the camera, even when on foot.
            if(!GameManager.Instance.IsInVehicleMode && InputManager.Instance.MainController.Type == InputManager.ButtonMapType.Keyboard) {
                TouchDelta.y = InputManager.Instance.GetAcceleration(InputManager.MovementType.Rotation);
                TouchDelta.x = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Rotation);
                GameManager.Instance.Player.SetWantedRotationPlayer(TouchDelta * 25f);
            } else {
                TouchDelta.y = InputManager.Instance.GetControllerInputValue("right_analog_vertical", false);
                TouchDelta.x = InputManager.Instance.GetControllerInputValue("right_analog_horizontal", false);
                CameraManager.Instance.MoveAngleDelta(-TouchDelta.x / 25f);
                CameraManager.Instance.MoveHeightDelta(TouchDelta.y / 60f);
            }
        }
    }
}

// Stand-in for NGUI (outside UI library, not available): UICamera, the event system. Put one on the UI Camera's object.
// The host delivers input through these calls; each sets currentTouch, currentCamera (the UICamera's Camera) and
// lastEventPosition (the object's screen point), and sends by SendMessage(name[, arg], DontRequireReceiver):
//   UICamera.Tap(go)            OnPress(true), OnPress(false), OnClick (unless a handler set clickNotification None);
//                               also OnDoubleClick when the previous Tap on go came within 0.25 s real time.
//   UICamera.Press(go, pressed) OnPress(pressed); a held object is in activeTouches until released
//                               (a release after a drag sends OnDragEnd first).
//   UICamera.Drag(go, delta)    OnPress(true) unless held, OnDragStart (first drag of the touch), OnDrag(delta),
//                               then, unless held, OnDragEnd and OnPress(false); lastEventPosition moves by delta.
//   UICamera.Scroll(go, delta)  OnScroll(delta).
// Every UI object sits at one point here, so, as NGUI's topmost collider catches a touch, an active widget with a
// collider drawn above go (a greater depth, e.g. a popup's click blocker) takes a tap, press or drag meant for go.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject current;
        public bool dragStarted;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static MouseOrTouch currentTouch;
    public static Camera currentCamera;
    public static Vector2 lastEventPosition;
    public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();

    static GameObject mLastClick;
    static float mLastClickTime;

    // The held touch on go, or a new one at go's screen point
    static MouseOrTouch Touch(GameObject go)
    {
        UICamera Cam = FindObjectOfType<UICamera>();
        currentCamera = Cam != null ? Cam.GetComponent<Camera>() : null;
        currentTouch = activeTouches.Find(t => t.current == go);
        if (currentTouch == null)
        {
            currentTouch = new MouseOrTouch { current = go };
            if (currentCamera != null) currentTouch.pos = currentCamera.WorldToScreenPoint(go.transform.position);
        }
        lastEventPosition = currentTouch.pos;
        return currentTouch;
    }

    static GameObject Hit(GameObject go)
    {
        UIWidget Widget = go.GetComponent<UIWidget>();
        int Depth = Widget != null ? Widget.depth : 0;
        foreach (UIWidget Other in FindObjectsOfType<UIWidget>())
            if (Other.depth > Depth && Other.enabled && Other.GetComponent<Collider>() != null) { Depth = Other.depth; go = Other.gameObject; }
        return go;
    }

    public static void Press(GameObject go, bool pressed)
    {
        // A release goes to the object pressed, whatever has come over it since.
        if (pressed) go = Hit(go);
        MouseOrTouch t = Touch(go);
        if (pressed)
        {
            t.clickNotification = ClickNotification.Always;
            if (!activeTouches.Contains(t)) activeTouches.Add(t);
        }
        else
        {
            activeTouches.Remove(t);
            if (t.dragStarted) go.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
            t.dragStarted = false;
        }
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
    }

    public static void Tap(GameObject go)
    {
        go = Hit(go);
        Press(go, true);
        Press(go, false);
        if (currentTouch.clickNotification == ClickNotification.None) return;

        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        if (go == mLastClick && RealTime.time - mLastClickTime < 0.25f)
            go.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
        mLastClick = go;
        mLastClickTime = RealTime.time;
    }

    public static void Drag(GameObject go, Vector2 delta)
    {
        go = Hit(go);
        bool Held = activeTouches.Exists(t => t.current == go);
        if (!Held) Press(go, true);

        MouseOrTouch Cur = Touch(go);
        // A moved touch no longer clicks
        Cur.clickNotification = ClickNotification.None;
        if (!Cur.dragStarted)
        {
            Cur.dragStarted = true;
            go.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
        }
        Cur.pos += delta;
        lastEventPosition = Cur.pos;
        go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);

        if (!Held) Press(go, false);
    }

    public static void Scroll(GameObject go, float delta)
    {
        Touch(go);
        go.SendMessage("OnScroll", delta, SendMessageOptions.DontRequireReceiver);
    }
}

// Stand-in for NGUI (outside UI library, not available): NGUITools, RealTime and the DoNotObfuscateNGUI attribute.
using UnityEngine;

public static class NGUITools
{
    // Activating an object whose children are all inactive activates them too, down the tree
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        go.SetActive(state);
        if (!state) return;

        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; i++)
            SetActive(t.GetChild(i).gameObject, true);
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
            SetLayer(t.GetChild(i).gameObject, layer);
    }
}

public static class RealTime
{
    public static float time { get { return Time.unscaledTime; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public class DoNotObfuscateNGUI : System.Attribute { }

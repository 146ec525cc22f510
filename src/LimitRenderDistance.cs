/*
 * Sets the camera's per-layer cull distances from a serialized list of layer names and distances,
 * once in Awake. Each listed layer's distance is halved on the Tier1 graphics tier.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LayerRenderLimitData
{
    public string LayerName;
    public float RenderDistance = 200;
}

//Used to tell the camera distance not to render individual layers beyond a specified range.
public class LimitRenderDistance : MonoBehaviour
{
    private Camera SelfCamera;
    public List<LayerRenderLimitData> RenderLimitData = new List<LayerRenderLimitData>();

    void Awake()
    {
        SelfCamera = GetComponent<Camera>();
        if (SelfCamera != null)
        {
            // Unity expects one entry for each of the 32 layers; a zero entry leaves that layer
            // culled at the camera's far clip plane.
            float[] RenderDistanceArray = new float[32];
            for (int i = 0; i < RenderLimitData.Count; i++)
            {
                // Example: 200 on Tier1 becomes 100.
                RenderDistanceArray[LayerMask.NameToLayer(RenderLimitData[i].LayerName)] = RenderLimitData[i].RenderDistance * (GameManager.Instance.ActiveGraphicsTier != UnityEngine.Rendering.GraphicsTier.Tier1 ? 1 : 0.5f);
            }
            SelfCamera.layerCullDistances = RenderDistanceArray;
        }
        else
        {
            Debug.LogError("LimitRenderDistance was not attached to a camera!", gameObject);
        }
    }
}

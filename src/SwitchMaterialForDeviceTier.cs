/*
 * On Awake, on any graphics tier other than Tier1, replaces the renderer's materials with the
 * configured list. If there is no Renderer, it sets the first listed material on a UISprite
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class SwitchMaterialForDeviceTier : MonoBehaviour
{
    public List<Material> HighTierReplacementMaterials = new List<Material>();

    private void Awake()
    {
        if (GameManager.Instance.ActiveGraphicsTier != GraphicsTier.Tier1)
        {
            Renderer MyRenderer = GetComponent<Renderer>();

            int NumMaterials = HighTierReplacementMaterials.Count;

            // This array replaces the renderer's materials as a whole, so its length sets the
            // material count.
            Material[] Materials = new Material[NumMaterials];

            for (int i = 0; i < NumMaterials; i++)
            {
                Materials[i] = HighTierReplacementMaterials[i];
            }

            if (MyRenderer != null)
            {
                MyRenderer.materials = Materials;
            }
            else
            {
                UISprite MyUISprite = GetComponent<UISprite>();

                if (MyUISprite != null)
                {
                    MyUISprite.material = Materials[0];
                }
            }
        }
    }
}

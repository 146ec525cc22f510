/*
 * Shows the attached mesh for a random 0.05 to 0.2 seconds at a uniform scale within 0.3 of its
 * starting x scale, and Update counts that time down and hides it again.
 */
using System;
using UnityEngine;

public class MuzzleFlash : MonoBehaviour {
    Renderer SelfRenderer;
    float TimeUntilHide;
    float BaseScale;

    void Awake() {
        SelfRenderer = GetComponent<MeshRenderer>();
        BaseScale = this.transform.localScale.x;
    }
    public void Shoot() {
        SelfRenderer.enabled = true;
        float RandomScale = UnityEngine.Random.Range(BaseScale - 0.3f, BaseScale + 0.3f);
        this.transform.localScale = new Vector3(RandomScale, RandomScale, RandomScale);
        TimeUntilHide = UnityEngine.Random.Range(0.05f, 0.2f);
    }

    void Update() {
        // Skips the countdown once time is used up and the flash is already hidden.
        if(TimeUntilHide <= 0.0f && !SelfRenderer.enabled) {
            return;
        }
        TimeUntilHide = Mathf.Clamp(TimeUntilHide - Time.deltaTime, 0.0f, int.MaxValue);
        if(TimeUntilHide <= 0.0f) {
            SelfRenderer.enabled = false;
        }
    }
}

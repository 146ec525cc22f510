using UnityEngine;

//Attach to a light to make it randomly flicker
public class LightFlicker : MonoBehaviour 
{
    //Data
    private float baseIntensity;

    //References
    private Light lightComp;
	
    //Marked as bool but it is enabled by default
    public bool flicker = true;

    public float flickerIntensity = 0.5f;

    //Get and preserve light components data
    void Awake()
    {
        lightComp = gameObject.GetComponent<Light>();
        // Base intensity is captured once. Later intensity changes from elsewhere are overwritten
        // while flicker is on.
        baseIntensity = lightComp.intensity;
    }

    // Update is called once per frame
    void Update()
    {
		// Intensity lerps from baseIntensity - flickerIntensity up to baseIntensity. Base 1 and
		// flicker 0.5 give 0.5 to 1.
		if (flicker)
        {
	        // Flicker
	        float noise = Mathf.PerlinNoise(Random.Range(0f, 1000f), Time.time);
	        // Set the main light's intensity 
	        lightComp.intensity = Mathf.Lerp(baseIntensity - flickerIntensity, baseIntensity, noise);
        }
	}
}

using UnityEngine;

// Attach this to any object to make a frames/second indicator.
//
// It calculates frames/second over each updateInterval,
// so the display does not keep changing wildly.

public class FPSCounter : MonoBehaviour {
	public float updateInterval = 0.5f;
	
    private float lastInterval; // Last interval end time
    private int frames = 0; // Frames over current interval
    private float fps; // Current FPS
    
    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }
    
    void Update() {
    	++frames;
    	// realtimeSinceStartup ignores Time.timeScale, so the reading stays correct while the game
    	// is paused or slowed.
    	float timeNow = Time.realtimeSinceStartup;
    	if( timeNow > lastInterval + updateInterval )
        {
    		// Divides by the real elapsed span, not updateInterval: 30 frames over 0.52 s gives
    		// about 57.7 fps.
    		fps = frames / (timeNow - lastInterval);
    		frames = 0;
    		lastInterval = timeNow;
    	}
    }
}

using UnityEngine;

public class FPSMeter : MonoBehaviour
{
    public TextMesh textMesh;

	public float updateInterval = 0.5F;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	void  Start()
	{
        // The cap is set here, so the shown value should not rise above 30.
        Application.targetFrameRate = 30;
		timeleft = updateInterval;
	}

	void  Update()
	{
		timeleft -= Time.deltaTime;
		// Adds each frame's instant rate scaled by timeScale; the text shows the mean over the
		// interval, e.g. 15 frames at 1/30 s show 30.
		accum += Time.timeScale / Time.deltaTime;
		++frames;

		// Interval ended - update text and start new interval
		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;

            timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;

            textMesh.text = "FPS: " + Mathf.RoundToInt(fps).ToString();
        }
	}
}

using UnityEngine;

public class HUDFPS : MonoBehaviour
{
		private float updateInterval = 0.5F;
		
		private float accum   = 0; // FPS accumulated over the interval
		private int   frames  = 0; // Frames drawn over the interval
		private float timeleft; // Left time for current interval
		
		
		void Start()
		{
		    timeleft = updateInterval; 
		}
		
		private float fps;
		public static string format;
		void Update()
		{
		    // A paused game (timeScale 0) has no frame time, so its frames are not counted.
		    if (Time.deltaTime == 0) return;
		    timeleft -= Time.deltaTime;
		    // This adds up the instantaneous FPS scaled by timeScale.
		    accum += Time.timeScale/Time.deltaTime;
		    ++frames;
		    
		    // Interval ended - update GUI text and start new interval
		    if( timeleft <= 0.0 )
		    {
		        // display two fractional digits (f2 format)
		        fps = (accum/frames);
		        format = System.String.Format("{0:F2} FPS",fps);
		        
		        timeleft = updateInterval;
		        accum = 0.0F;
		        frames = 0;
		    }
		}		
}

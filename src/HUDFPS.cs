/*
 * Every updateInterval seconds, writes the average frame rate, the device performance level and
 * the free memory into the GUIText, coloured by frame rate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
	
	private float accum;
	private int frames;
	private float timeleft;
	List<int> numbers;
	
	void Start()
		{
			if (!guiText)
			{
				Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
				enabled = false;
				return;
			}
			
			timeleft = updateInterval;
		}
	
	void Update()
		{
			timeleft -= Time.deltaTime;
			// Adds each frame's instant rate; for example, 30 frames at deltaTime 1/60 and
			// timeScale 1 each add 60, so the average is 60.
			accum += Time.timeScale/Time.deltaTime;
			++frames;
			
			if( timeleft <= 0.0 )
			{
				float fps = accum/frames;
				string format = System.String.Format("{0:F2} FPS ",fps);
				
				guiText.text = format;
				guiText.text += GlobalVars.devicePerformanceLevel;
				
				// Below 10 is red, 10 up to 30 is yellow, and 30 or more is green.
				if(fps < 10)
					guiText.material.color = Color.red;
				else
				{
					if(fps < 30)
						guiText.material.color = Color.yellow;
					else
						guiText.material.color = Color.green;
				}
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
				
				TextReader tr = new StreamReader("/proc/meminfo");
                tr.ReadLine();
                // The second meminfo line, for example "MemFree: 204800 kB", is stripped down to
                // the number, which is in kilobytes.
                string line2 = tr.ReadLine();
                line2 = line2.Replace("MemFree:", string.Empty);
                line2 = line2.Replace(" ", string.Empty);
                line2 = line2.Replace("\t", string.Empty);
                line2 = line2.Replace("kB", string.Empty);
                float mem = int.Parse(line2);
                // Converts kilobytes to megabytes, so 204800 becomes 200.00.
                mem /= 1024f;
				
				guiText.text += " " + mem.ToString("0.00") + "MB ";
				
				tr.Close();
			}
		}
}

/*
 * Hides its game object after five seconds of wall-clock time, counted from the first frame it
 * runs after being enabled or from a startMeUp call.
 */
using UnityEngine;
using System;

public class ActivateAndStopAfterAWhile : MonoBehaviour
{

    TimeSpan liveSpan = new TimeSpan(0, 0, 5);
    bool isActive;
    DateTime startTime;
	// Use this for initialization
	void Start()
	{
	    startTime = DateTime.Now;
	}
	
	// Update is called once per frame
	void Update()
	{
	    if (isActive)
        {
            if (DateTime.Now.Subtract(startTime) > liveSpan)
            {
                isActive = false;
                gameObject.SetActive(false);
            }
        }
        else
        {
            // A false flag here means the object has just been enabled, so the five-second
            // countdown starts on this frame.
            isActive = true;
            startTime = DateTime.Now;
        }
	}

    public void startMeUp ()
    {
        isActive = true;
        startTime = DateTime.Now;
        gameObject.SetActive(true);
    }
}

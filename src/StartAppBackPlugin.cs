/*
 * Loads an ad on Start and, when Escape is released, quits unless the ad wrapper's back handler
 * returns true.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class StartAppBackPlugin : MonoBehaviour {

	void Start()
	{
		StartApp.StartAppWrapper.loadAd ();
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (!StartApp.StartAppWrapper.onBackPressed(gameObject.name))
			{
                exit ();
			}
		}
	}

    void exit()
    {
        Application.Quit ();
    }
}

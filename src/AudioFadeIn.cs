using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(AudioSource))]
public class AudioFadeIn : MonoBehaviour
{
	AudioSource source;
	void FadeIn()
	{
		// Each step covers 10% of the remaining gap, then snaps when within 0.05.
		source.volume = Mathf.Lerp(source.volume, maxVolume, 0.1f);
		
		if (source.volume > maxVolume - 0.05f) {
			source.volume = maxVolume;
			CancelInvoke();
		}
	}
	
	//This is useful because of Android Lifecycle issues, could be useful for iOS too.
	void OnApplicationPause(bool pauseStatus) {
		source = GetComponent<AudioSource>();
		source.volume = 0;	
		source.mute = pauseStatus;	
		if(!pauseStatus) //true if focus is lost
		{
			// maxVolume doubles as the start delay in seconds.
			InvokeRepeating("FadeIn", maxVolume, 0.1f);
		}
	}
	
	public float maxVolume = 1;
}

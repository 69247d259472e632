/*
 * Plays this object's AudioSource at a random pitch through a coroutine that waits before playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectronAudioController : MonoBehaviour
{
    AudioSource source;
    public float minPitch = 0.4f;
    public float maxPitch = 1.8f;
    public float maxDelay = 0.3f;

    
    public void Play()
    {
        source = GetComponent<AudioSource>();
        // With the defaults, the pitch falls between 0.4 and 1.8.
        source.pitch = Random.Range(minPitch, maxPitch);
        StartCoroutine(PlayAudioDelayed(Random.Range(0, 0)));
    }

    IEnumerator PlayAudioDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        source.Play();
    }
}

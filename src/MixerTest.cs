/*
 * Writes the given level into the master mixer's exposed "musicVol" parameter.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MixerTest : MonoBehaviour
{
    public AudioMixer masterMixer;

    void Start()
    {
    }

    public void SetSound(float soundLevel)
    {
        masterMixer.SetFloat("musicVol", soundLevel);
    }
}

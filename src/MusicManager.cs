/*
 * Static Play and Stop drive the AudioSource of the instance whose Awake ran last, so that Awake
 * must run before either call.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance { get; private set; }
    private AudioSource source;

    private void Awake()
    {
        Instance = this;
        source = GetComponent<AudioSource>();
    }
    public static void Play()
    {
        Instance.source.Play();
    }
    public static void Stop()
    {
        Instance.source.Stop();
    }
}

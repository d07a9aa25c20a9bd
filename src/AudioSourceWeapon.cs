/*
 * Awake publishes the instance globally; Source is fetched in Start, so it is null before that.
 */
using UnityEngine;

public class AudioSourceWeapon : MonoBehaviour
{
    public static AudioSourceWeapon Instance { get; private set; }
    public AudioSource              Source   { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Source = GetComponent<AudioSource>();
    }
}

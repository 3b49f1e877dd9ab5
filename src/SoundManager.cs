/*
 * A single persistent music controller: the first instance survives scene loads and any later ones
 * destroy themselves. SetLower eases the volume toward 0; otherwise it eases toward 0.5.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    bool lower;

    AudioSource audioSource;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void SetLower(bool lower)
    {
        this.lower = lower;
    }

    private void Update()
    {
        // At 60 frames per second, this closes a fifth of the remaining gap each frame.
        audioSource.volume += ((lower ? 0f : .5f) - audioSource.volume) / 5f * Time.deltaTime * 60;
    }
}

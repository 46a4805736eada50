/*
 * Keeps one persistent music player that plays its child audio sources as a playlist, starting on
 * a random one. Update watches the current clip and, once it nears its end, fades it out and
 * starts the next in order, wrapping to the first. PlayMusic pauses and resumes whichever track is
 * current, and the paused flag makes a track started during a switch stay held.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour {

    public static BackgroundMusic Instance;
    public float Volume = 0.4f;
    private float _fadeDuration = 6.0f;

    private AudioSource[] tracks;
    private int _currentTrack;
    private bool paused = false;
    private bool _changingTrack;

    private void Awake()
    {
        // A second copy arriving with a newly loaded scene destroys itself, so the first keeps
        // playing without a restart.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        DontDestroyOnLoad(this.gameObject);

        // Every child is expected to carry an AudioSource, and the array follows the child order.
        tracks = new AudioSource[this.transform.childCount];

        int i = 0;
        foreach (Transform child in transform)
        {
            tracks[i++] = child.GetComponent<AudioSource>();
        }

        _currentTrack = Random.Range(0, tracks.Length);
        tracks[_currentTrack].volume = Volume;
    }

    void Update()
    {
        if (_changingTrack)
        {
            // Lowers volume by Volume per _fadeDuration seconds of real time, so with 0.4 and 6 s
            // it reaches zero after 6 s whatever the time scale.
            tracks[_currentTrack].volume -= Time.unscaledDeltaTime * Volume / _fadeDuration;
            if (tracks[_currentTrack].volume <= 0.0f)
            {
                tracks[_currentTrack].volume = 0.0f;
                _currentTrack = (_currentTrack + 1) % tracks.Length;
                tracks[_currentTrack].volume = Volume;
                _changingTrack = false;
                tracks[_currentTrack].Play();
                if (paused)
                {
                    // Started and held, so that un-pausing the music plays the new track.
                    tracks[_currentTrack].Pause();
                }
            }
        }
        else if (tracks[_currentTrack].clip.length - tracks[_currentTrack].time <= _fadeDuration)
        {
            // The fade starts once 6 s or less remain in the clip, so it finishes about when the
            // clip does.
            _changingTrack = true;
        }
    }

    public void PlayMusic(bool shouldPlay)
    {
        if (shouldPlay)
        {
            tracks[_currentTrack].volume = Volume;
            if (!paused && !tracks[_currentTrack].isPlaying)
            {
                tracks[_currentTrack].Play();
            } else
            {
                tracks[_currentTrack].UnPause();
            }

            paused = false;
        } else
        {
            if (tracks[_currentTrack].isPlaying)
            {
                paused = true;
                tracks[_currentTrack].Pause();
            }     
        }
    }
}

/*
 * Toggles background music and sound effects on and off from UI buttons, updating each button's
 * sprite and saving the choice in PlayerPrefs. Each mute field holds the state the next toggle
 * will apply, not the current one. Start applies the saved state once, which also flips the field
 * so the first button press inverts it. In the lobby only the first music source is changed, and
 * effect volume is left alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    public bool Lobby;
    public Image backGroundAudioImage;
    public Image soundEffectAudioImage;

    public AudioSource backGroundAudioSource01;
    public AudioSource backGroundAudioSource02;
    public AudioSource backGroundAudioSource03;
    public Sprite backGroundAudio_Image;
    public Sprite muteBackGroundAudio_Image;

    public AudioSource soundEffectAudioSource;
    public Sprite soundEffectAudio_Image;
    public Sprite muteSoundEffectAudio_Image;

    /// <summary>
    /// A value of 1 means the next call turns sound on, and 0 means it mutes.
    /// </summary>
    private int muteBackGroundAudio = 1;
    private int muteSoundEffectAudio = 1;
    void Start()
    {
        muteBackGroundAudio = PlayerPrefs.GetInt("BackGroundAudio", 1);
        muteSoundEffectAudio = PlayerPrefs.GetInt("SoundEffectAudio", 1);
        BackGroundAudio();
        SoundEffectAudio();
    }
    public void BackGroundAudio()
    {
        if (muteBackGroundAudio == 1)
        {
            backGroundAudioImage.sprite = backGroundAudio_Image;
            backGroundAudioSource01.volume = 1f;
            if (!Lobby)
            {
                backGroundAudioSource02.volume = 1f;
                backGroundAudioSource03.volume = 1f;
            }
            // Saves the state just applied, then flips the field. A loaded 1 turns music on, saves
            // 1 and leaves 0, so the next press mutes.
            PlayerPrefs.SetInt("BackGroundAudio", muteBackGroundAudio);
            muteBackGroundAudio = 0;
        }
        else
        {
            backGroundAudioImage.sprite = muteBackGroundAudio_Image;
            backGroundAudioSource01.volume = 0f;
            if (!Lobby)
            {
                backGroundAudioSource02.volume = 0f;
                backGroundAudioSource03.volume = 0f;
            }
            PlayerPrefs.SetInt("BackGroundAudio", muteBackGroundAudio);
            muteBackGroundAudio = 1;
        }
    }
    public void SoundEffectAudio()
    {
        if (muteSoundEffectAudio == 1)
        {
            soundEffectAudioImage.sprite = soundEffectAudio_Image;
            if (!Lobby)
                soundEffectAudioSource.volume = 1f;
            PlayerPrefs.SetInt("SoundEffectAudio", muteSoundEffectAudio);
            muteSoundEffectAudio = 0;
        }
        else
        {
            soundEffectAudioImage.sprite = muteSoundEffectAudio_Image;
            if(!Lobby)
                soundEffectAudioSource.volume = 0f;
            PlayerPrefs.SetInt("SoundEffectAudio", muteSoundEffectAudio);
            muteSoundEffectAudio = 1;
        }
    }
}

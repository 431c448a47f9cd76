/*
 * Plays music and sound effects through two AudioSources that Init adds to its own GameObject: a
 * looping one for music and one for one-shot effects. Init must run before any Play or Toggle
 * call, since both sources are null until then. Each Play method turns its enum value into an
 * index and looks the clip up first in the level's AudioSet, set by LoadLevelClips until
 * UnloadLevelClips, then in the common set loaded from Resources.
 */
using UnityEngine;

public class MPPAudioManager : MonoSingleton<MPPAudioManager>
{
    const string BGM_PREFS_KEY = "bgmIsOn";
    const string SFX_PREFS_KEY = "sfxIsOn";
    const string COMMON_SET_PATH = "AudioSets/Common";

    protected AudioSource m_bgmSource;
    protected AudioSource m_sfxSource;
    protected AudioSet m_commonSet;
    protected AudioSet m_levelSet;
    protected bool m_isBGMOn;
    protected bool m_isSFXOn;

    public override void Init()
    {
        m_bgmSource = gameObject.AddComponent<AudioSource>();
        m_bgmSource.loop = true;
        m_sfxSource = gameObject.AddComponent<AudioSource>();
        m_commonSet = Resources.Load<AudioSet>(COMMON_SET_PATH);
        // A missing key reads as 1, so both start on; any stored value other than 1 means off.
        m_isBGMOn = PlayerPrefs.GetInt(BGM_PREFS_KEY, 1) == 1;
        m_isSFXOn = PlayerPrefs.GetInt(SFX_PREFS_KEY, 1) == 1;
    }

    public void LoadLevelClips(AudioSet p_set)
    {
        m_levelSet = p_set;
    }

    public void UnloadLevelClips()
    {
        m_levelSet = null;
    }

    public void PlayBGM(BGM p_bgm)
    {
        AudioClip clip = GetClip((int)p_bgm, m_levelSet ? m_levelSet.BGMClips : null, m_commonSet ? m_commonSet.BGMClips : null);
        if (m_bgmSource.clip == clip && m_bgmSource.isPlaying)
        {
            return;
        }
        // The clip is set even while music is off, so a later ToggleBGM(true) plays it.
        m_bgmSource.clip = clip;
        if (m_isBGMOn)
        {
            m_bgmSource.Play();
        }
    }

    public void ToggleBGM(bool p_isOn)
    {
        m_isBGMOn = p_isOn;
        if (!p_isOn)
        {
            m_bgmSource.Stop();
        }
        else if (!m_bgmSource.isPlaying)
        {
            m_bgmSource.Play();
        }
    }

    public void ToggleSFX(bool p_isOn)
    {
        m_isSFXOn = p_isOn;
    }

    public void PlayGameSFX(GameSFX p_sfx)
    {
        PlaySFX(GetClip((int)p_sfx, m_levelSet ? m_levelSet.GameClips : null, m_commonSet ? m_commonSet.GameClips : null));
    }

    public void PlayVoiceSFX(VoiceSFX p_sfx)
    {
        PlaySFX(GetClip((int)p_sfx, m_levelSet ? m_levelSet.VoiceClips : null, m_commonSet ? m_commonSet.VoiceClips : null));
    }

    public void PlayPimpleSFX(PimpleSFX p_sfx)
    {
        PlaySFX(GetClip((int)p_sfx, m_levelSet ? m_levelSet.PimpleClips : null, m_commonSet ? m_commonSet.PimpleClips : null));
    }

    private void PlaySFX(AudioClip p_clip)
    {
        if (m_isSFXOn && p_clip != null)
        {
            m_sfxSource.PlayOneShot(p_clip);
        }
    }

    private static AudioClip GetClip(int p_index, AudioClip[] p_levelClips, AudioClip[] p_commonClips)
    {
        // A level clip wins only when its index is in range and its slot is filled; e.g. index 2
        // with a level array of length 2 falls through to the common set, whose slot may itself be
        // null, and PlaySFX then plays nothing.
        if (p_levelClips != null && p_index < p_levelClips.Length && p_levelClips[p_index] != null)
        {
            return p_levelClips[p_index];
        }
        if (p_commonClips != null && p_index < p_commonClips.Length)
        {
            return p_commonClips[p_index];
        }
        return null;
    }
}

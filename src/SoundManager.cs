using UnityEngine;

/// <summary>
/// Plays short UI sounds through one AudioSource kept across levels.
/// </summary>
public static class SoundManager
{
    private static AudioSource _source;

    /// <summary>
    /// Plays the AudioClip at the Resources path (e.g. "Sound/好友新消息") once, unless sound is
    /// switched off (GlobalDefine.mAudioPower 0).
    /// </summary>
    public static void PlaySoundEffect(string name)
    {
        if (GlobalDefine.mAudioPower == 0)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>(name);
        if (null == clip)
        {
            LogManager.Log("SoundManager: no sound " + name, LogType.Error);
            return;
        }
        // Unity's == also treats a destroyed source as null.
        if (_source == null)
        {
            GameObject go = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(go);
            _source = go.AddComponent<AudioSource>();
        }
        _source.clip = clip;
        _source.Play();
    }
}

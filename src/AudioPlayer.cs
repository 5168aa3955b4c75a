/*
 * Keeps one AudioSource per configured clip for sound effects and for music, and exposes them by
 * list index to the rest of the game through the static instance. Awake registers the instance,
 * then init destroys any existing Sound and Music children and rebuilds them, copying each
 * AudioSet's clip, volume, pitch, loop and rolloff onto a new child GameObject named after the
 * clip. Slot i of soundSrcs and musicSrcs corresponds to entry i of sounds and musics, and a null
 * clip leaves a null slot that the public methods skip. Only one music track plays at a time,
 * tracked by curMusicId, while sound effects play independently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音播放器
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened AudioPlayer; the UI code calls playSound through
    /// it, so it is null until an Awake has run.
    /// </summary>
    public static AudioPlayer instance = null;

    /// <summary>
    /// Inspector-configured entries; the list index is the id passed to playSound, stopSound and
    /// destroySound, and each entry's volume is the base that setSoundVolume scales.
    /// </summary>
    public List<AudioSet> sounds;
    /// <summary>
    /// Inspector-configured entries; the list index is the id passed to playMusic, pauseMusic and
    /// destroyMusic, and each entry's volume is the base that setMusicVolume scales.
    /// </summary>
    public List<AudioSet> musics;
    /// <summary>
    /// 音效音频源
    /// </summary>
    private AudioSource[] soundSrcs;
    /// <summary>
    /// 音乐音频源
    /// </summary>
    private AudioSource[] musicSrcs;
    /// <summary>
    /// 当前正在播放的音乐编号
    /// </summary>
    private int curMusicId = -1;

    public static void aaa()
    {
    }

    void Awake()
    {
        // The component needs no per-frame work; disabling it does not stop other scripts from
        // calling its public methods.
        this.enabled = false;
        instance = this;
        // Both arrays are private and start out null, so on a fresh object init builds the whole
        // Sound and Music hierarchy.
        if (soundSrcs == null || musicSrcs == null)
        {
            init();
        }
        // Reattaches to existing children by clip name; this block runs only if soundSrcs is still
        // null at this point.
        if (sounds != null && soundSrcs == null)
        {
            soundSrcs = new AudioSource[sounds.Count];
			Transform par=transform.Find("Sound");
			if( par!= null)
			{
				for (int i = sounds.Count - 1; i >= 0; --i)
				{
					if (sounds[i].clip != null)
					{
						// The child is looked up by the clip's name, the same name init gives the
						// GameObject it creates.
						soundSrcs[i] = par.Find(sounds[i].clip.name).GetComponent<AudioSource>();
					}
				}
			} 
		}

        if (musics != null && musicSrcs == null)
        {
            musicSrcs = new AudioSource[musics.Count];
			Transform par=transform.Find("Music");
			if( par != null)
			{
				for (int i = musics.Count - 1; i >= 0; --i)
				{
					if (musics[i].clip != null)
					{
						musicSrcs[i] = par.Find(musics[i].clip.name).GetComponent<AudioSource>();
					}
				}
			}
        }

        // Collects the indices of music entries flagged playOnAwake; with entries 1 and 4 flagged,
        // temp becomes [4, 1] because the loop runs backwards.
        List<int> temp = new List<int>();
        for (int i = musics.Count - 1; i >=0; --i)
        {
            if (musics[i].playOnAwake)
            {
                temp.Add(i);
            }
        }

        // Music starts only when the saved music setting is positive; the int overload of
        // Random.Range excludes the upper bound, so any collected index can be picked.
        if (PlayData.Music > 0 && temp.Count > 0)
        {
            playMusic(temp[UnityEngine.Random.Range(0, temp.Count)]);
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void init()
    {
        Transform par = transform;
        //销毁原有的音效列表
        if (par.Find("Sound") != null)
        {
            // Removes the previous Sound hierarchy before a new one is built.
            Destroy(par.Find("Sound").gameObject);
        }
        //创建主音效列表
        Transform par2 = new GameObject("Sound").transform;
        par2.parent = par;
        GameObject go = null;
        AudioSource src = null;//通过mono对象类型指定  和创建GameObject
        AudioSet set = null;
        //创建子音效
        soundSrcs = new AudioSource[sounds.Count];
        if (sounds != null)
        {
            for (int i = sounds.Count - 1; i >= 0; --i)
            {
                set = sounds[i];
                if (set.clip != null)
                {
                    // Naming the child after the clip lets the lookup in Awake find this source
                    // again.
                    go = new GameObject(set.clip.name);
					go.transform.parent=par2;
                    src = go.AddComponent<AudioSource>();
                    src.clip = set.clip;
                    src.volume = set.volume;
                    src.pitch = set.pitch;
                    src.playOnAwake = set.playOnAwake;
                    src.loop = set.loop;
                    src.rolloffMode = set.mode;
                    // Stored at the same index as its AudioSet, so ids stay stable even when some
                    // clips are null.
                    soundSrcs[i] = src;
                }
            }
        }
        //销毁原有的音乐列表
        if (par.Find("Music") != null)
        {
            Destroy(par.Find("Music").gameObject);
        }
        //创建主音乐列表
        par2 = new GameObject("Music").transform;
        par2.parent = par;
        //创建子音乐
        musicSrcs = new AudioSource[musics.Count];
        if (musics != null)
        {
            for (int i = musics.Count - 1; i >= 0; --i)
            {
                set = musics[i];
                if (set.clip != null)
                {
                    go = new GameObject(set.clip.name);
					go.transform.parent=par2;
                    src = go.AddComponent<AudioSource>();
                    src.clip = set.clip;
                    src.volume = set.volume;
                    src.pitch = set.pitch;
                    src.playOnAwake = set.playOnAwake;
                    src.loop = set.loop;
                    src.rolloffMode = set.mode;
                    musicSrcs[i] = src;
                }
            }
        }
    }
    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="soundId"></param>
    public void playSound(int soundId)
    {
        AudioSource src = null;
        // Out-of-range ids and empty slots are ignored without error.
        if (soundId >= 0 && soundId < soundSrcs.Length)
        {
            if ((src = soundSrcs[soundId]) != null)
            {
                // A looping sound that is already playing is left running, so repeated calls do
                // not restart it; a stopped source is simply started in the else branch.
                if (src.isPlaying)
                {
                    if (!src.loop)//如果在播放中则重新播放（只对非循环播放有效）
                    {
                        src.Stop();
                        src.Play();
                    }
                }
                else
                {
                    src.Play();
                }
            }
        }
    }
    /// <summary>
    /// 播放音乐
    /// </summary>
    /// <param name="musicId"></param>
    public void playMusic(int musicId)
    {
        AudioSource src = null;
        if (musicId >= 0 && musicId < musicSrcs.Length)
        {
            // The current track is checked first: the same id is started again only if it is not
            // playing, and the method returns without changing curMusicId; a different id is
            // stopped so only one track plays.
            if (curMusicId >= 0 && curMusicId < musicSrcs.Length)
            {
                if ((src = musicSrcs[curMusicId]) != null)
                {
                    if (curMusicId == musicId)
                    {
                        if (!src.isPlaying)
                        {
                            src.Play();
                        }
                        return;
                    }
                    else
                    {
                        src.Stop();
                    }
                }
            }

            // curMusicId records the request even when the new slot is empty; the next switch then
            // finds a null source and skips the stop.
            if ((src = musicSrcs[musicId]) != null)
            {
                src.Play();
            }
            curMusicId = musicId;
        }
    }
    /// <summary>
    /// 暂停音乐的播放（如果需要重新从暂停之前的地方播放则直接调用player.Play()）
    /// </summary>
    public void pauseMusic(int musicId)
    {
        // Pausing leaves curMusicId unchanged, so the paused track still counts as current for
        // playMusic.
        AudioSource src = null;
        if (musicId >= 0 && musicId < musicSrcs.Length)
        {
            if ((src = musicSrcs[musicId]) != null)
            {
                src.Pause();
            }
        }
    }
    /// <summary>
    /// 停止音效播放
    /// </summary>
    /// <param name="soundId"></param>
    public void stopSound(int soundId)
    {
        AudioSource src = null;
        if (soundId >= 0 && soundId < soundSrcs.Length)
        {
            if ((src = soundSrcs[soundId]) != null)
            {
                src.Stop();
            }
        }
    }
    /// <summary>
    /// 销毁音乐文件
    /// </summary>
    /// <param name="musicId"></param>
    public void destroyMusic(int musicId)
    {
        AudioSource src = null;
        if (musicId >= 0 && musicId < musicSrcs.Length)
        {
            if ((src = musicSrcs[musicId]) != null)
            {
                // curMusicId is cleared only when the destroyed track was playing at the time.
                if (src.isPlaying)
                {
                    src.Stop();
                    curMusicId = -1;
                }
                // The slot is emptied before Destroy so other methods see null at once; Unity
                // carries out Destroy at the end of the frame.
                musicSrcs[musicId] = null;
                // Clearing the clip in the AudioSet means a later init creates no source for this
                // entry.
                musics[musicId].clip = null;
                Destroy(src.gameObject);
            }
        }
    }
    /// <summary>
    /// Same teardown as destroyMusic for a sound slot; there is no current-sound id to reset.
    /// </summary>
    public void destroySound(int soundId)
    {
        AudioSource src = null;
        if (soundId >= 0 && soundId < soundSrcs.Length)
        {
            if ((src = soundSrcs[soundId]) != null)
            {
                if (src.isPlaying)
                {
                    src.Stop();
                }
                soundSrcs[soundId] = null;
                sounds[soundId].clip = null;
                Destroy(src.gameObject);
            }
        }
    }
    /// <summary>
    /// 调整所有音效大小
    /// </summary>
    /// <param name="volume"></param>
    public void setSoundVolume(float volume)
    {
        AudioSource src = null;
        for (int i = soundSrcs.Length - 1; i >= 0; --i)
        {
            src = soundSrcs[i];
            if (src != null)
            {
                // Scales from the configured base rather than the current volume, so calls do not
                // compound: base 0.8 with volume 0.5 gives 0.4, and a later call with 1 restores
                // 0.8.
                src.volume = sounds[i].volume * volume;
            }
        }
    }
    /// <summary>
    /// 调整所有音乐大小
    /// </summary>
    /// <param name="volume"></param>
    public void setMusicVolume(float volume)
    {
        AudioSource src = null;
        for (int i = musicSrcs.Length - 1; i >= 0; --i)
        {
            src = musicSrcs[i];
            if (src != null)
            {
                src.volume = musics[i].volume * volume;
            }
        }
    }
    /// <summary>
    /// Serializable so each entry can be edited in the inspector lists; the defaults are full
    /// volume, normal pitch, no loop and linear rolloff.
    /// </summary>
    [Serializable]
    public sealed class AudioSet
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool playOnAwake = false;
        public bool loop = false;
        public AudioRolloffMode mode = AudioRolloffMode.Linear;
    }
}

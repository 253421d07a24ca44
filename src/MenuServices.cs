/*
 * Scene services for the menu: a wrapper that loads a scene by name, two singletons that play
 * particle effects and sound clips by name, and a component that switches a skin model's
 * colliders. Each singleton's Instance gives the object stored by its Awake, or, if that is
 * missing or destroyed, an active one found with FindObjectOfType.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneLoaderManager
{
    public static void LoadScene(string name)
    {
        // Uses single mode, so the scenes now loaded are unloaded and replaced.
        SceneManager.LoadScene(name);
    }
}

/// <summary>
/// The menu's particle effects.
/// </summary>
public class ParticleController : MonoBehaviour
{
    public ParticleSystem goldFx;
    public ParticleSystem expFx;
    public ParticleSystem unlockAssetsFx;
    public ParticleSystem unlockFx;

    private static ParticleController instance;
    public static ParticleController Instance
    {
        get
        {
            // Unity's bool test is also false for a destroyed object, so a stale reference leads
            // to a new search.
            if (!instance)
            {
                instance = FindObjectOfType<ParticleController>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void PlayGoldFx()
    {
        goldFx.Play();
    }

    public void PlayExpFx()
    {
        expFx.Play();
    }

    public void PlayUnlockAssetsfx()
    {
        unlockAssetsFx.Play();
    }

    public void PlayUnlockfx()
    {
        unlockFx.Play();
    }
}

/// <summary>
/// Plays the game's sounds by clip name.
/// </summary>
public class GameAudioManager : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] clips;

    private static GameAudioManager instance;
    public static GameAudioManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<GameAudioManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void PlaySingleAudio(string name)
    {
        // Takes the first clip with exactly that name; an unknown name only logs a warning.
        var clip = Array.Find(clips, c => c.name == name);
        if (clip == null)
        {
            Debug.LogWarning("No audio clip " + name);
            return;
        }
        audioSource.PlayOneShot(clip);
    }
}

/// <summary>
/// A hole skin model. Outside a round (a menu preview) it does not collide with anything.
/// </summary>
public class PlayerItem : MonoBehaviour
{
    public void InitPlayerPrefab(bool inGame)
    {
        // Passing true includes inactive children, so colliders on hidden parts are switched too.
        foreach (var item in GetComponentsInChildren<Collider>(true))
        {
            item.enabled = inGame;
        }
    }
}

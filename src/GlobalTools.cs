/*
 * Shortcuts used across the game: scene lookups by type, and playing or stopping named sounds
 * through SoundManager.
 */
using UnityEngine;

public static class GlobalTools
{
    public static T GetController<T>() where T : Object
    {
        // Searches the scene on each call and gives null when no active object of that type
        // exists.
        return Object.FindObjectOfType<T>();
    }

    public static ShelterInventory GetShelterInventory()
    {
        return Object.FindObjectOfType<ShelterInventory>();
    }

    public static PlayerInteraction GetPlayerInteraction()
    {
        return Object.FindObjectOfType<PlayerInteraction>();
    }

    /// <summary>Null when Sounds.json has no such sound.</summary>
    public static AudioSource PlaySound(string soundName)
    {
        AudioEntry entry = SoundManager.Instance.Find(soundName);
        if (entry == null)
        {
            Debug.LogWarning("[sound] no sound named " + soundName);
        }
        return PlaySound(entry);
    }

    public static AudioSource PlaySound(AudioEntry entry)
    {
        return entry == null ? null : SoundManager.Instance.Play(entry);
    }

    /// <summary>Stops the source, at once or after fading its volume out over fadeTime.</summary>
    public static void StopSound(AudioSource source, bool immediate, float fadeTime)
    {
        // A fade runs as a coroutine on SoundManager, so it goes on even if the caller's object is
        // disabled.
        if (immediate || fadeTime <= 0f)
        {
            source.Stop();
        }
        else
        {
            SoundManager.Instance.StartCoroutine(SoundManager.Instance.FadeOut(source, fadeTime));
        }
    }
}

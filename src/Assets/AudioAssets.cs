using System.Linq;
using System.Runtime.CompilerServices;
using AudioSystem;
using UnityEngine;

/// <summary>
/// The AudioManager prefab with the background music tracks BackgroundMusicSystem asks for; each
/// clip is a silent placeholder of a minute.
/// </summary>
static class AudioAssets
{
    const int Frequency = 44100;
    const int TrackSeconds = 60;

    static readonly string[] tracks =
    {
        "trilha/main menu", "trilha/home", "trilha/industry", "trilha/road", "trilha/hospital", "trilha/tutorial", "trilha/hardcore"
    };

    [ModuleInitializer]
    internal static void Register()
    {
        Host.RegisterAsset("Prefabs/AudioManager", () =>
        {
            var root = Host.CreatePrefab("AudioManager");
            var audioManager = root.AddComponent<AudioManager>();
            audioManager.audios = tracks
                .Select(track => new Audio { name = track, clip = AudioClip.Create(track, Frequency * TrackSeconds, 1, Frequency, false) })
                .ToArray();
            audioManager.audioGroups = new AudioGroup[0];
            return root;
        });
    }
}

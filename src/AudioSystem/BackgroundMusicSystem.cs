/*
 * Keeps one background track audible per scene by crossfading between a fixed set of looping music
 * Audio entries. The constructor resolves the tracks from AudioManager and subscribes to scene
 * loads. Initialize, called by Zenject after construction, starts every track silently and then
 * handles the scene that is already active. After that, each loaded scene is mapped to a track by
 * name and build index. Switching only tweens volumes, so every track keeps playing while muted.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Extensions;
using System.Linq;

namespace AudioSystem
{
    public class BackgroundMusicSystem : Zenject.IInitializable
    {
        
        // Audios musicais
        private readonly Audio audioMainMenu;
        
        private readonly Audio audioHome;
        private readonly Audio audioRoad;
        private readonly Audio audioHospital;
        private readonly Audio audioIndustry;
        
        private readonly Audio audioHardcoreMode;
    
        private readonly Audio audioTutorial;
    
        // Constantes importantes
        
        // Velocidade do fade
        const float FADE_SPEED = 2f;
        
        const int MAIN_MENU_INDEX = 2;
        const int ENDING_INDEX = 69;
        const int HISTORY_MODE_BEGIN = 3;
        const int HISTORY_MODE_END = 34;
        const int HARDCORE_MODE_BEGIN = 35;
        const int HARDCORE_MODE_END = 66;

        private readonly Audio[] allAudios;
        
        public BackgroundMusicSystem(AudioManager audioManager)
        {
            audioMainMenu = audioManager.GetAudio("trilha/main menu");
            
            audioHome = audioManager.GetAudio("trilha/home");
            audioIndustry = audioManager.GetAudio("trilha/industry");
            audioRoad = audioManager.GetAudio("trilha/road");
            audioHospital = audioManager.GetAudio("trilha/hospital");

            audioTutorial = audioManager.GetAudio("trilha/tutorial");
            
            audioHardcoreMode = audioManager.GetAudio("trilha/hardcore");
        
            // Every track that Initialize, Fade and HideAudios touch; a track left out here would
            // never be started or faded.
            allAudios = new[]
            {
                audioMainMenu, audioHome, audioIndustry, audioRoad, audioHospital, audioTutorial, audioHardcoreMode
            };
            
            SceneManager.sceneLoaded += SceneManager_OnSceneLoaded;
        }

        public void Initialize()
        {
            // All tracks start looping at volume zero, so later scene changes only need to change
            // volumes.
            foreach (var a in allAudios.Select(audio => audio.audioSource))
            {
                a.loop = true;
                a.volume = 0;
                a.Play();
            }

            var activeScene = SceneManager.GetActiveScene();
            ProcessAudioToScene(activeScene);
        }

        private void SceneManager_OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            ProcessAudioToScene(scene);
        }

        private void HideAudios()
        {
            foreach (var audio in allAudios)
                audio.audioSource.volume = 0;
        }

        private void ProcessAudioToScene(Scene scene)
        {
            // Order matters: a name containing "Tutorial" (case-sensitive) wins over the build
            // index, and the ending scene silences everything. Scenes below MAIN_MENU_INDEX, or
            // named load screen in any case, leave the current music unchanged.
            if (scene.name.Contains("Tutorial"))
                Fade(audioTutorial);
            else if (scene.buildIndex == ENDING_INDEX)
                HideAudios();
            else if (scene.buildIndex >= MAIN_MENU_INDEX && !string.Equals(scene.name, "load screen", StringComparison.InvariantCultureIgnoreCase))
                Fade(GetAudioToSceneIndex(scene.buildIndex));
        }

        private Audio GetAudioToSceneIndex(int sceneIndex)
        {
            if (sceneIndex == MAIN_MENU_INDEX)
                return audioMainMenu;

            // Hardcore scenes are checked before chapters, so they never reach the chapter lookup.
            if (sceneIndex.IsBetween(HARDCORE_MODE_BEGIN, HARDCORE_MODE_END))
                return audioHardcoreMode;

            var chapterIndex = SceneBuildIndexUtil.GetChapterIndex(sceneIndex);
            // Chapters 0 to 2 have their own tracks; every other chapter index falls back to the
            // hospital track.
            switch (chapterIndex)
            {
                case 0:
                    return audioHome;
                case 1:
                    return audioIndustry;
                case 2:
                    return audioRoad;
                default:
                    return audioHospital;
            }
        }

        private void Fade(Audio targetAudio)
        {
            foreach (var curAudio in allAudios)
            {
                // DOFade on an AudioSource tweens its volume, and its second argument is a
                // duration. Each track therefore reaches 1 or 0 over FADE_SPEED (2) seconds: the
                // target fades up while every other track fades down.
                curAudio.audioSource.DOFade(curAudio == targetAudio ? 1 : 0, FADE_SPEED);
            }
        }
    }
}

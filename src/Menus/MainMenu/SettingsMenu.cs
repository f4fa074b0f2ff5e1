/*
 * Runs the settings screen. Start binds the volume slider to PlayerPrefs and the audio listener,
 * wires buttons to other menus and links, and writes a version and build date line. The credits
 * list waits autoScrollDelay seconds, scrolls to the bottom, jumps to the top and scrolls to where
 * it started, then hands control to the player. The player's first drag cuts this short, and from
 * then on Update keeps the scroll within clampScroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Renbevan.LocalizationTool;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using UnityEngine.EventSystems;

namespace Menus.MainMenu
{
    public class SettingsMenu : SimpleMenu<SettingsMenu>
    {
        [SerializeField] private ScrollRect creditsScrollRect;
        [SerializeField, Space]
        private float scrollSpeed = 0.03f;
        [SerializeField] private float autoScrollDelay = 2f;
        /// <summary>
        /// Lower and upper bounds for the player's scroll position, as x and y.
        /// </summary>
        [SerializeField, MinMaxSlider(0f, 1f, true)] private Vector2 clampScroll = new Vector2(0, 1);
        [SerializeField] private TextMeshProUGUI buildInfoText;
        
        [Title("Sliders")]
        [SerializeField] Slider soundOnOffSlider;

        [Title("Actions")]
        [SerializeField] Button gameTipButton;
        [SerializeField] Button helpSupportButton;
        [SerializeField] Button languagesButton;
        [SerializeField] Button privacyTermsButton;

        [Header("Links")]
        [SerializeField] string supportLinkText;
        [SerializeField] string privacyLinkText;

        [Inject]
        private Inventory inventory;
        
        private float initialScrollPosition;
        private Coroutine autoScrollCoroutine;
        /// <summary>
        /// Turns on per-frame clamping in Update; set by the first drag or at the end of the
        /// auto-scroll.
        /// </summary>
        private bool playerOnControll;

        private void Start()
        {
            this.BindSliders();
            this.BindButtons();
            this.UpdateBuildInfo();

            // Read before the coroutine starts, so the auto-scroll can return here.
            this.initialScrollPosition = this.creditsScrollRect.verticalNormalizedPosition;
            this.autoScrollCoroutine = StartCoroutine(this.AutoScrollRoutine());
            // Only the first drag counts: it ends the auto-scroll, and from then on the user's
            // scroll is clamped each frame.
            this.creditsScrollRect.OnBeginDragAsObservable().Take(1).Subscribe(_ =>
            {
                this.playerOnControll = true;
                StopCoroutine(this.autoScrollCoroutine);
                // Stopping the coroutine alone would leave its current tween running, so DOKill
                // ends it too.
                this.creditsScrollRect.DOKill();
            });
        }

        private void BindSliders()
        {
            // A missing key reads as 1, the same default MainMenu uses.
            this.soundOnOffSlider.value = PlayerPrefs.GetInt("game volume", 1);
            
            this.soundOnOffSlider.onValueChanged.AddListener(volume =>
            {
                AudioListener.volume = volume;
                // Saved as an int under the key MainMenu reads at start.
                PlayerPrefs.SetInt("game volume", (int) volume);
            });
        }
        
        private void BindButtons()
        {
            this.gameTipButton.onClick.AddListener(GameRates.Show);
            this.languagesButton.onClick.AddListener(SimpleMenu<LanguagesMenu>.Show);
            
            this.helpSupportButton.onClick.AddListener(()=> TryOpenLink(this.supportLinkText));
            this.privacyTermsButton.onClick.AddListener(()=> TryOpenLink(this.privacyLinkText));
        }

        private void UpdateBuildInfo()
        {
            // Twelve localization keys indexed by month minus one.
            string[] monthKeys =
            {
                "janeiro",    // 1 
                "fevereiro",  // 2 
                "marco",      // 3 
                "abril",      // 4 
                "maio",       // 5 
                "junho",      // 6 
                "julho",      // 7 
                "agosto",     // 8 
                "setembro",   // 9 
                "outubro",    // 10
                "novembro",   // 11
                "dezembro"    // 12
            };
            
            BuildInfo buildInfo = Resources.Load<BuildInfo> ("BuildInfo");
            string version = buildInfo.bundleVersion;
            DateTime buildDate = buildInfo.buildDate;
            
            // DateTime.Month runs 1 to 12, so a March build uses index 2.
            var key = $"Month/{monthKeys[buildDate.Month - 1]}";
            var month = LocalizationService.GetString(key);
            
            // Gives v plus the bundle version, a dash, the localized month and the year.
            buildInfoText.text = $"v{version} - {month} {buildDate.Year}";
        }

        private void TryOpenLink(string url)
        {
            // A null or empty link leaves the button doing nothing.
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        private void Update()
        {
            if (playerOnControll)
            {
                this.ClampUserScroll();
            }
        }

        private void UpdateAutoScroll()
        {
            this.creditsScrollRect.verticalNormalizedPosition -= Time.deltaTime * scrollSpeed;
            if (this.creditsScrollRect.verticalNormalizedPosition <= 0f)
            {
                this.creditsScrollRect.verticalNormalizedPosition = 1f;
            }
        }

        private void ClampUserScroll()
        {
            this.creditsScrollRect.verticalNormalizedPosition = 
                Mathf.Clamp(this.creditsScrollRect.verticalNormalizedPosition, this.clampScroll.x, this.clampScroll.y);
        }

        private IEnumerator AutoScrollRoutine()
        {
            // Tweening to 0 moves to the bottom, since 1 is the top in normalized vertical
            // position.
            yield return new WaitForSeconds(this.autoScrollDelay);
            yield return this.creditsScrollRect.DOVerticalNormalizedPos(0, this.scrollSpeed, false)
                .SetSpeedBased()
                .SetEase(Ease.InSine)
                .WaitForCompletion();
            
            // Jumps to the top; the next tween moves from there to the position read in Start.
            this.creditsScrollRect.verticalNormalizedPosition = 1f;
            yield return this.creditsScrollRect
                .DOVerticalNormalizedPos(this.initialScrollPosition, this.scrollSpeed, false)
                .SetSpeedBased()
                .SetEase(Ease.OutSine)
                .WaitForCompletion();
            
            // From here on the scroll is clamped even if the player never drags.
            this.playerOnControll = true;
        }

        private void SetSoundVolume(float volume)
        {
            AudioListener.volume = volume;
            PlayerPrefs.SetFloat("game volume", volume);
        }
    }
}

using Renbevan.LocalizationTool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button per language of the localization table; pressing one makes it the current language.
/// </summary>
public class LanguagesMenu : SimpleMenu<LanguagesMenu>
{
    [SerializeField] Transform languagesContainer;
    [SerializeField] Button languageButtonPrefab;
    [SerializeField] Button closeButton;

    void Start()
    {
        closeButton.onClick.AddListener(Hide);

        foreach (var language in LocalizationService.instance.languages)
        {
            var button = Instantiate(languageButtonPrefab, languagesContainer, false);
            button.GetComponentInChildren<TextMeshProUGUI>().text = language.name;
            button.onClick.AddListener(() =>
            {
                LocalizationService.instance.SetCurrentLanguage(language);
                Hide();
            });
        }
    }
}

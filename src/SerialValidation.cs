/*
 * Gates play behind a code redeemed against a remote web service. Start clears the UI and raises
 * OnValidationSucess at once if PlayerPrefs already records a success. It also wires the button to
 * send the trimmed input appended to the request URL. The reply is split on '|': "ok" stores the
 * flag and raises the event, and "error" shows the second field. Network errors are shown as they
 * arrive.
 */
using System;
using System.Collections;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SerialValidation : MonoBehaviour
{

    public TextMeshProUGUI errorText;
    public TMP_InputField inputField;
    public Button tryValidateButton;

    const string DRAMLO_URL = "http://dreamlo.com/pc/YOUR_DREAMLO_PRIVATE_CODE/redeem/";
    const string VALIDATION_PLAYER_PREFS = "super secure code validation";
    
    public event Action OnValidationSucess;
    
    /// <summary>
    /// Take(1) completes the observable after the first success, so each subscriber is notified
    /// once.
    /// </summary>
    public IObservable<UniRx.Unit> OnValidationSucessAsObservable => UniRx.Observable.FromEvent(e => OnValidationSucess += e, e => OnValidationSucess -= e)
        .Take(1);
    
    void Start()
    {
        errorText.text = string.Empty;
        inputField.text = string.Empty;

        // Only handlers attached before Start see this early success.
        if (AlreadyValidated())
            OnValidationSucess?.Invoke();
        
        tryValidateButton.onClick.AddListener(() => FetchCode(inputField.text));
    }

    private void FetchCode(string code)
    {
        StartCoroutine(FetchCodeRoutine(code.Trim()));
    }
    
    private IEnumerator FetchCodeRoutine(string code)
    {
        // Disabled while the request is pending, so repeated clicks cannot start another request.
        tryValidateButton.interactable = false;
        var www = new WWW(DRAMLO_URL + code);
        yield return www;
        tryValidateButton.interactable = true;

        if (string.IsNullOrEmpty(www.error))
            OnFetchSuccess(www.text);
        else
            OnFetchFail(www.error);
    }

    private void OnFetchSuccess(string stringData)
    {
        var data = stringData.Split('|');
        // The match ignores case; a first field that is neither "ok" nor "error" is ignored
        // without any message.
        if (string.Equals(data[0], "ok", StringComparison.InvariantCultureIgnoreCase))
        {
            PlayerPrefs.SetInt(VALIDATION_PLAYER_PREFS, 1);
            OnValidationSucess?.Invoke();
        }
        else if (string.Equals(data[0], "error", StringComparison.InvariantCultureIgnoreCase))
        {
            errorText.text = data[1];
        }
    }

    private void OnFetchFail(string error)
    {
        errorText.text = error;
    }

    public bool AlreadyValidated()
    {
        return PlayerPrefs.GetInt(VALIDATION_PLAYER_PREFS, 0) == 1;
    }
}

/*
 * Crossfades through a list of UI images in a loop. Start fades in the first image, then every
 * delayBetweenImages seconds Update fades in the next one, wrapping back to index 0 after the
 * last. FadeTo fades out whichever image was shown before.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BloodCanvas : MonoBehaviour
{
    public Image[] images;
    public float delayBetweenImages = 1f;
    public float currentImageShowDuration = 1f;
    public float previousImageHideDuration = 1f;
    Image previousImage;
    Image currentImage;
    float currentFuckingDelay = 0f;
    int currentFuckingIndex = 0;

    void Start()
    {
        if(images.Length > 0)
        {
            FadeTo(images[0]);

            if (++currentFuckingIndex >= images.Length)
                currentFuckingIndex = 0;
        }
    }

    void Update()
    {
        currentFuckingDelay += Time.deltaTime;

        if (currentFuckingDelay >= delayBetweenImages && images.Length > 0)
        {
            FadeTo(images[currentFuckingIndex]);

            currentFuckingDelay = 0f;

            if (++currentFuckingIndex >= images.Length)
                currentFuckingIndex = 0;

        }

    }

    public void FadeTo(Image image)
    {
        previousImage = currentImage;
        currentImage = image;

        // On the first call currentImage is still null, so previousImage is null and only the
        // fade-in runs.
        if (previousImage != null)
            previousImage.DOFade(0f, previousImageHideDuration);

        if (currentImage != null)
            currentImage.DOFade(1f, currentImageShowDuration);

    }

}

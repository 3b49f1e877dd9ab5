/*
 * Animates a speech bubble. ShowDialog opens the bubble if it is closed, waits, then reveals the
 * text one character per step, each with a blip and a random mouth sprite. Skip makes every wait
 * zero until ResetSkip is called. The portrait jumps up 30 units when a line starts, and Update
 * eases it back.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICharacter : MonoBehaviour
{
    public Animator speechAnimator;

    public TextMeshProUGUI textMesh;
    public Image mouthImage;
    public Sprite[] mouthSprites;
    public Sprite mouthlessSprite;

    public AudioClip speechAudio;
    AudioSource audioSource;

    bool open;

    public void Skip()
    {
        skip = true;
    }

    public void ResetSkip()
    {
        skip = false;
    }

    Vector2 originalPos;
    RectTransform rect;

    bool skip;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        rect = GetComponent<RectTransform>();
        originalPos = rect.anchoredPosition;
    }

    public IEnumerator ShowDialog(Dialog.Speech speech)
    {
        // Open
        if (!open)
        {
            OpenDialog();
            yield return new WaitForSeconds(skip ? 0 : 2f / 3f);
        }

        yield return new WaitForSeconds(skip ? 0 : speech.delay);

        rect.anchoredPosition = originalPos + Vector2.up * 30;

        // Show
        for (int i = 0; i < speech.speech.Length; i++)
        {
            if (!skip)
                audioSource.PlayOneShot(speechAudio);

            mouthImage.sprite = mouthSprites[Random.Range(0, mouthSprites.Length)];
            // The range slice takes the first i + 1 characters, so the last step shows the whole
            // line.
            textMesh.text = speech.speech[..(i + 1)];
            // Example: at 20 letters per second, each character waits 0.05 seconds.
            yield return new WaitForSeconds(skip ? 0 : 1f / speech.lettersPerSecond);
        }
        mouthImage.sprite = mouthlessSprite;
    }

    private void Update()
    {
        // Moves back to the original position after speech is over
        Vector2 pos = rect.anchoredPosition;

        // Closes a fifth of the remaining distance per frame at 60 frames per second, scaled by
        // deltaTime.
        pos += (originalPos - pos) / 5f * Time.deltaTime * 60;

        rect.anchoredPosition = pos;
    }

    public void OpenDialog()
    {
        textMesh.text = "";
        // Clearing the opposite trigger stops a stale Close from firing after Open.
        speechAnimator.ResetTrigger("Close");
        speechAnimator.SetTrigger("Open");
        open = true;
    }

    public void CloseDialog()
    {
        textMesh.text = "";
        speechAnimator.ResetTrigger("Open");
        speechAnimator.SetTrigger("Close");
        open = false;
    }
}

/*
 * Fades a full-screen Image from opaque to clear when the scene starts, and on LoadScene fades it
 * back to opaque and then switches scene. Alpha changes by deltaTime/fadeSpeed per frame, so each
 * fade takes fadeSpeed seconds; for example, fadeSpeed 2 takes 2 seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeUI : MonoBehaviour
{
    public float fadeSpeed = 1f;

    private bool intro = true;
    private bool outro = false;

    private float alpha = 1f;

    private Image image;
    private string nextScene;
    
    // Start is called before the first frame update
    void Start()
    {
        alpha = 1f;
        outro = false;
        intro = true;

        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if (intro)
        {
            alpha -= Time.deltaTime / fadeSpeed;

            if (alpha < 0f)
            {
                alpha = 0f;
                intro = false;
            }
        }

        if (outro)
        {
            alpha += Time.deltaTime / fadeSpeed;

            if (alpha > 1f)
            {
                alpha = 1f;
                outro = false;

                // An empty scene name ends on an opaque screen without loading anything.
                if (nextScene.Length > 0)
                {
                    SceneManager.LoadScene(nextScene);
                }
            }
        }

        Color previousColor = image.color;
        previousColor.a = alpha;
        image.color = previousColor;

        // The image blocks UI clicks only while a fade is running.
        image.raycastTarget = intro || outro;
    }

    public void LoadScene(string sceneName)
    {
        nextScene = sceneName;
        // Cancels any intro still running, and the outro starts from the current alpha.
        intro = false;
        outro = true;
    }
}

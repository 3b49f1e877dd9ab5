/*
 * Stretches the fill sprite along x to value / maxValue every frame, in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
    public float value;
    public float maxValue;
    public SpriteRenderer fillBar;

    void Start()
    {
        
    }

    void Update()
    {
        fillBar.transform.localScale = new(value / maxValue, 1, 1);
    }
}

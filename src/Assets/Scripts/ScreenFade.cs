/*
 * Fades an overlay renderer's material alpha in 0.05-second steps and hides the renderer once
 * alpha reaches zero; FadeOut takes alpha to 1 and FadeIn to 0.
 */
using UnityEngine;
using System.Collections;

public class ScreenFade : MonoBehaviour
{

    void Start()
    {
    }

    public void FadeIn()
    {
        StartCoroutine(Fade(0.0f, 1.0f));
    }

    public IEnumerator FadeIn(float duration)
    {
        
        yield return StartCoroutine(Fade(0.0f, duration));
    }

    public IEnumerator FadeOut(float duration)
    {
        yield return StartCoroutine(Fade(1.0f, duration));
    }

    public IEnumerator Fade(float to, float time)
    {
        Renderer renderer = GetComponent<Renderer>();
        renderer.enabled = true;

        Material mat = renderer.material;

        // Make it visible
        Color col = mat.color;

        float timeStep = 0.05f;

        // The change is split into time / 0.05 equal steps: going from alpha 1 to 0 over 1 second
        // gives 20 steps of -0.05, and Clamp01 keeps the last step within 0 to 1.
        float step = (to - col.a) / (time / timeStep);
        while (col.a != to)
        {
            
            col.a += step;
            col.a = Mathf.Clamp01(col.a);
            mat.color = col;
            yield return new WaitForSeconds(timeStep);
        }

        if (to <= 0.0f)
        {
            renderer.enabled = false;
        }
    }
}

/*
 * Plays eight sprite frames once on an Image, then hides it; calling Play while it runs restarts
 * from the first frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FXAnimation : MonoBehaviour
{
    private Image _image;
    public Sprite[] frames = new Sprite[8];
    private float[] _stepTimes = { 0.07f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.07f, 0.03f };

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public void Play()
    {
        StopAllCoroutines();
        StartCoroutine(Animation());
    }

    IEnumerator Animation()
    {
        _image.enabled = true;
        _image.sprite = frames[0];
        for (int i = 0; i < frames.Length; i++)
        {
            _image.sprite = frames[i];
            // Each frame stays for at least one rendered frame, since the timer starts at 0; the
            // listed times sum to 0.32 seconds.
            for (var timer = 0f; timer < _stepTimes[i]; timer += Time.deltaTime)
                yield return null;
        }
        _image.enabled = false;
    }
}

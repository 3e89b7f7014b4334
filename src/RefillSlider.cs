using System.Collections;
using UnityEngine;

public class RefillSlider : MonoBehaviour
{
    private UISlider slider;

    // Use this for initialization
    void Awake()
    {
        slider = GetComponent<UISlider>();
        if (slider == null)
        {
            Debug.LogError("Oh oh, RefillSlider script needs to go on object with UISlider");
        }
    }

    public void Fill()
    {
        slider.sliderValue = 1f;
    }

    public void Empty()
    {
        slider.sliderValue = 0f;
    }

    public void EmptyAndRefill(float refillTime, float fillTo = 1f)
    {
        StartCoroutine(EmptyAndRefillRoutine(refillTime, fillTo));
    }

    public IEnumerator EmptyAndRefillRoutine(float refillTime, float fillTo = 1f)
    {
        // empty!
        slider.sliderValue = 0f;

        float refillTimeLeft = refillTime;
        // A refillTime of zero or less skips the loop, so the slider jumps straight from empty to
        // fillTo.
        while (refillTimeLeft > 0f)
        {
            yield return null;
            refillTimeLeft -= Time.deltaTime;
            // Rises linearly as time runs out. For example, with refillTime 2 and fillTo 1, after
            // 0.5s the value is 1 - 1.5/2 = 0.25.
            slider.sliderValue = (1f * fillTo) - (refillTimeLeft / refillTime);
        }

        // refill time finished, we're at the requested fill level!
        slider.sliderValue = fillTo;
    }


}

/*
 * Pulses a UI Image's alpha between 0 and 1 every frame until done is set, via Attach, which adds
 * or reuses the component on the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashImage : MonoBehaviour
{
    Image m_image=null;
    float speed = 1.0f;
    float alpha = 0;
    /// <summary>
    /// 0 means fading in; any other value means fading out.
    /// </summary>
    int state = 0;
    public bool done = false;

    public static FlashImage Attach(Image ima)
    {
        var fm = ima.GetComponent<FlashImage>();
        if(fm == null)
        { 
            fm = ima.gameObject.AddComponent<FlashImage>();
        }
        fm.m_image = ima;

        return fm;
    }

    void Update()
    {
        if(done)
        {
            return;
        }

        if (state == 0)
        {
            // With speed 1.0, each fade takes about one second.
            alpha += speed * Time.deltaTime;
            if (alpha > 1.0f)
            {
                alpha = 1.0f;
                state = 1;
            }
        }
        else
        {
            alpha -= speed * Time.deltaTime;
            if (alpha < 0.0f)
            {
                alpha = 0.0f;
                state = 0;
            }
        }

        // Only alpha varies; the tint stays white.
        m_image.color = new Color(1.0f, 1.0f, 1.0f, alpha);
    }

    public void ResetColor()
    {
        // Update overwrites this on its next frame unless done is true.
        m_image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

}

/*
 * Shows a floating "+value" label on a UI canvas that tracks a world object. SetTextData sets it
 * up and places it. Each Update then re-projects the target into canvas space, drifts the label
 * upward and fades it. The object goes back to the pool once it is nearly transparent or the
 * target is inactive. SetTextData must run before the first Update, because it caches the
 * components that RepositionText reads.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using Core.Utilities;
using PassengerTransportTycoon;


[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Text))]
public class ParticleText : MonoBehaviour
{
    Text m_text;

    Outline m_Outline;

    public RectTransform targetCanvas;

    public Transform objectToFollow;

    RectTransform m_rectTransform;

    float m_TextShowTime;

    Vector2 positionCorrection = new Vector2(0,100);

    /// <summary>
    /// An extra upward shift added to the projected position. SetTextData resets it to zero so a
    /// reused label starts at its target again.
    /// </summary>
    Vector2 Offset = new Vector2(0,0);

    public void SetTextData(string text, Transform targetTransform, RectTransform progressPanel)
    {
        m_text = GetComponent<Text>();
        m_text.text = "+" + text;
        targetCanvas = progressPanel;
        objectToFollow = targetTransform;
        Offset = new Vector2(0, 0);
        // This constructor gives alpha 1, so every reuse starts fully opaque before the fade.
        m_text.color = new Color(60/255f, 1, 0);
        m_Outline = GetComponent<Outline>();
        m_Outline.effectColor = new Color(0, 0, 0);
        m_TextShowTime = 0;
        m_rectTransform = GetComponent<RectTransform>();
        RepositionText();
    }

    void  Update()
    {
        RepositionText();
    }

    void  RepositionText()
    {
        // Eases Offset toward (0,80) by a deltaTime fraction, so the rise slows as it nears 80. At
        // 60 fps the first frame moves it about 80/60 ≈ 1.3 units.
        Offset = Vector2.Lerp(Offset,new Vector2(0,80),Time.deltaTime);

        if (objectToFollow.gameObject.activeInHierarchy)
        {

            // Projects a point 2.8 units above the target; viewport coordinates run from 0 to 1
            // across the camera view.
            Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(new Vector3(objectToFollow.position.x, objectToFollow.position.y + 2.8f, objectToFollow.position.z));

            // Maps viewport coordinates to coordinates centred on the canvas. With width 1080,
            // viewport x 0.75 gives 810 − 540 = 270. This matches anchoredPosition when the label
            // is anchored at the canvas centre.
            Vector2 WorldObject_ScreenPosition = new Vector2(

                ((ViewportPosition.x * targetCanvas.sizeDelta.x) - (targetCanvas.sizeDelta.x * 0.5f)),

                ((ViewportPosition.y * targetCanvas.sizeDelta.y) - (targetCanvas.sizeDelta.y * 0.5f)));

            m_rectTransform.anchoredPosition = WorldObject_ScreenPosition+Offset;

            m_TextShowTime += Time.deltaTime;
            // After 0.5 s the alpha lerps toward zero at rate 2·deltaTime per frame. That is
            // roughly e^(−2t), so it falls below 0.1 about 1.15 s later.
            if (m_TextShowTime > 0.5f)
            {
                m_text.color = Color.Lerp(m_text.color, new Color(m_text.color.r,m_text.color.g,m_text.color.b,0), Time.deltaTime * 2f);
            }
            // The lerp approaches zero without reaching it, so the 0.1 threshold decides when the
            // label is pooled.
            if (m_text.color.a< 0.1)
            {
                Poolable.TryPool(gameObject);
            }
        }
        else
        {
            Poolable.TryPool(gameObject);
        }
    }
}

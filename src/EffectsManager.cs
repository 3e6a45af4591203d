using UnityEngine;
using UnityEngine.UI;

public enum BoomAwardType
{
    Money,
    Diamond,
}

/// <summary>
/// The game's screen effects.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    public static EffectsManager instance;

    //奖励爆开特效,播放前隐藏
    public GameObject moneyBoom;
    public GameObject diamondBoom;
    //表情特效,按ParticleName排列,隐藏的原件
    public GameObject[] particleExpressions;
    //UI上的星星特效
    public GameObject uiStar;

    void Awake()
    {
        instance = this;
    }

    public void SpawnBoomAward(BoomAwardType type)
    {
        GameObject boom = type == BoomAwardType.Money ? moneyBoom : diamondBoom;
        // Reactivating restarts a burst that is still playing.
        boom.SetActive(false);
        boom.SetActive(true);
    }

    /// <summary>
    /// A copy of the particle's effect over target, moving with it, showing the picture
    /// Sprites/Expressions/picName.
    /// </summary>
    public void SpawnParticleExpressionEffect(Transform target, ParticleName particleName, string picName)
    {
        GameObject effect = Instantiate(particleExpressions[(int)particleName], target);
        effect.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Expressions/" + picName);
        effect.SetActive(true);
    }

    /// <summary>
    /// Shows the stars over a UI element (a button tapped), or hides them.
    /// </summary>
    public void ShowUIStarEffect(RectTransform target, bool isShow)
    {
        uiStar.transform.position = target.position;
        uiStar.SetActive(false);
        uiStar.SetActive(isShow);
    }

    /// <summary>
    /// Whether a world point lies in Camera.main's view, widened by the margins (fractions of the
    /// view).
    /// </summary>
    public bool IsInView(Vector3 position, float marginX, float marginY)
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(position);
        return viewport.x >= -marginX && viewport.x <= 1 + marginX &&
               viewport.y >= -marginY && viewport.y <= 1 + marginY;
    }
}

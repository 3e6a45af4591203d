/*
 * Keeps a small progress ring floating above a world object. SetProgressData binds the object and
 * panel and must run before Update, because Update reads objectToFollow. Each frame, Update
 * projects the object's position onto the canvas, or disables the images while the object is out
 * of view. OnProgressChanged sets the fill and restarts a 15-second timer; when the timer runs
 * out, the background is hidden.
 */
using Core.Utilities;
using Doozy.Engine.Progress;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 头顶进度条
/// </summary>
[RequireComponent(typeof(Progressor))]
public class CircleProgress : MonoBehaviour
{
    private Progressor progressor;

    Progressor Progressor
    {
        get
        {
            if (progressor == null)
            {
                progressor = GetComponent<Progressor>();
            }

            return progressor;
        }
    }

    private Image bgImg;

    Image BGImg
    {
        get
        {
            if (bgImg == null)
            {
                bgImg = progressBg.GetComponent<Image>();
            }

            return bgImg;
        }
    }

    private Image targetImg;

    Image TargetImg
    {
        get
        {
            if (targetImg == null)
            {
                targetImg = progressTarget.GetComponent<Image>();
            }

            return targetImg;
        }
    }

    private Camera mainCamera;
    private RectTransform myRectTransform;


    public RectTransform targetCanvas;
    public RectTransform progress;
    public Transform objectToFollow;
    public GameObject progressBg;
    public GameObject progressTarget;
    private Vector2 positionCorrection = new Vector2(0, 100);

    /// <summary>
    /// Seconds since the last OnProgressChanged; going past showTime hides the background.
    /// </summary>
    private float addShowTime;
    private float showTime = 15f;

    void Awake()
    {
        mainCamera = Camera.main;
        myRectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// 设置进度条随物体的移动
    /// </summary>
    /// <param name="targetTransform">物体transform</param>
    /// <param name="progressPanel">放置进度条的面板</param>
    public void SetProgressData(Transform targetTransform, RectTransform progressPanel)
    {
        targetCanvas = progressPanel;
        progress = GetComponent<RectTransform>();
        objectToFollow = targetTransform;
        RepositionProgress();
        progress.gameObject.SetActive(true);
        progressBg.SetActive(false);
    }

    /// <summary>
    /// 数值变化
    /// </summary>
    /// <param name="progressFill"></param>
    public void OnProgressChanged(float progressFill)
    {
        // A fill of zero hides the background, so an empty ring is not drawn.
        if (progressFill == 0)
        {
            progressBg.SetActive(false);
        }
        else
        {
            progressBg.SetActive(true);
        }

        Progressor.SetProgress(progressFill);
        addShowTime = 0;
    }

    void Update()
    {
        addShowTime += Time.deltaTime;
        // Past the limit this calls OnProgressChanged(0), which also zeroes the counter, so the
        // timer starts over.
        if (addShowTime > showTime)
        {
            OnProgressChanged(0);
        }

        // The images are disabled instead of the object being deactivated, so Update keeps running
        // and the ring returns once the object is back in view.
        if (EffectsManager.instance.IsInView(objectToFollow.position, 0.1f, 0.1f))
        {
            BGImg.enabled = true;
            TargetImg.enabled = true;
            RepositionProgress();
        }
        else
        {
            BGImg.enabled = false;
            TargetImg.enabled = false;
        }
    }

    //位置调整
    void RepositionProgress()
    {
        // Projects a point 2.8 world units above the object into viewport space, where each axis
        // runs from 0 to 1.
        var screenPoint =
            mainCamera.WorldToViewportPoint(new Vector3(objectToFollow.position.x, objectToFollow.position.y + 2.8f,
                objectToFollow.position.z));
        // Maps the viewport point to a position anchored at the canvas center. Example: viewport
        // (0.75, 0.5) on a 1080x1920 canvas gives (810-540, 960-960) = (270, 0).
        var positionOfUI = new Vector2(screenPoint.x * targetCanvas.sizeDelta.x - targetCanvas.sizeDelta.x * 0.5f,
            screenPoint.y * targetCanvas.sizeDelta.y - targetCanvas.sizeDelta.y * 0.5f);
        progress.anchoredPosition = (positionOfUI);
        myRectTransform.localScale = Vector3.one * 0.5f;
    }
}

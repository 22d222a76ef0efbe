/*
 * Shows the health of the CharLife in dObj as a bar fill and fades the bar's images in and out.
 * Each OnHealthChanged call sets the fill ratio, activates the object and restarts
 * HealthDisappearer. That coroutine makes all child images opaque, waits showTime seconds, fades
 * them to transparent over disappearingTime, then hides them through SetActive(false). When
 * inWorld is set, the object turns to face the main camera each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Отвечает за отображение полоски здоровья.
/// </summary>
public class HealthbarA : MonoBehaviour
{
    /// <summary>
    /// Полоска здоровья
    /// </summary>
    public Image healthbar;
    public bool inWorld = false;
    public float showTime;
    public float disappearingTime;

    public CharLife dObj;

    private System.Collections.IEnumerator coroutine;
    private Image[] healthImages;

    private Transform _mainCamera;

    void Awake()
    {
        healthImages = GetComponentsInChildren<Image>();
    }

    void Start()
    {
        if (dObj != null)
        {
            // Removing before adding keeps a single subscription when OnEnable has already
            // subscribed before Start.
            dObj.OnHealthChanged -= UpdateHealthBar;
            dObj.OnHealthChanged += UpdateHealthBar;
        }

        foreach (Image image in healthImages)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
        }
    }

    void Update()
    {
        if (_mainCamera == null)
        {
            // The camera transform is looked up lazily and cached, so a main camera must exist by
            // the first Update.
            _mainCamera = Camera.main.transform;
        }
        
        if (inWorld)
        {
            transform.LookAt(_mainCamera.position);
        }
    }

    void OnEnable()
    {
        if (dObj != null)
            dObj.OnHealthChanged += UpdateHealthBar;
        SetActive(false);
    }

    void OnDisable()
    {
        if (dObj != null)
            dObj.OnHealthChanged -= UpdateHealthBar;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        SetActive(false);
    }

    public void UpdateHealthBar(float currentHP, float maxHP)
    {
        // The fill is the ratio of current to maximum health; for example, 30 of 120 HP gives
        // 0.25.
        float fill = currentHP / maxHP;
        healthbar.fillAmount = fill;

        // Stopping the running fade first means every health change restarts the full
        // show-then-fade cycle.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        coroutine = HealthDisappearer();

        if (!gameObject.activeSelf)
        {
            // The object is activated before StartCoroutine because Unity cannot start a coroutine
            // on an inactive GameObject.
            gameObject.SetActive(true);
        }
        StartCoroutine(coroutine);
    }

    void Check()
    {
        if (!gameObject.activeSelf)
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
    }
    public IEnumerator HealthDisappearer()
    {
        Check();
        foreach (Image image in healthImages)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        }

        yield return new WaitForSeconds(showTime);

        Check();
        float percent = 0;
        while (percent < disappearingTime)
        {
            foreach (Image image in healthImages)
            {
                // Alpha falls linearly from 1 at percent 0 to 0 at disappearingTime; with
                // disappearingTime 2, alpha is 0.75 after 0.5 s.
                image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(1, 0, percent / disappearingTime));
            }
            yield return new WaitForSeconds(Time.deltaTime);
            Check();
            percent += Time.deltaTime;
        }
        SetActive(false);
    }

    /// <summary>
    /// Only stops the stored fade and sets every child image's alpha to 1 or 0. The GameObject's
    /// active state is left unchanged.
    /// </summary>
    public void SetActive(bool value)
    {
        if (coroutine != null)
            StopCoroutine(coroutine);

        foreach (Image image in healthImages)
        {
            if (value == true)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
            }
            else
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
            }
        }
    }
}

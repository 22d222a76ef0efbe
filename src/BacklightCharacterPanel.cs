/*
 * Flashes the character panel's alpha while CharParameters_Kostil.inst.ExpirencePoints is above
 * zero, and hides it when the points reach zero. Update starts or stops the single ChangeAlfa
 * coroutine each frame, and level-up events also start it and report analytics. CurrentCoroutine
 * keeps a second coroutine from starting. The flashing flag lets OnEnable resume a flash that
 * OnDisable interrupted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BacklightCharacterPanel : MonoBehaviour {
    public static BacklightCharacterPanel Instance;
    public Image charPanel;
    float constDelta = 0.06f;
    float delta = 0.06f;
    float maxAlpha = 1;
    float minAlpha = 0.1f;
    bool _costilFlashingRughtNow;

    Coroutine CurrentCoroutine;

    void OnEnable() 
    {
        AchievementsManager.OnLevelUp += ChangeLevelUp;
        if(_costilFlashingRughtNow && CurrentCoroutine == null)
        {
           CurrentCoroutine = StartCoroutine(ChangeAlfa());
        }
    }
    void OnDisable()
    {
        AchievementsManager.OnLevelUp -= ChangeLevelUp;
        if(CurrentCoroutine != null)
        {
            StopCoroutine(CurrentCoroutine);
            // The flashing flag is left set here so that OnEnable restarts the flash.
            CurrentCoroutine = null;
        }       
    }

    void Start () {
        Instance = this;
	}

    public void ChangeLevelUp(int level)
    {
        MediatorUnityAnalytics.LevelUp(AchievementsManager.CurrentLvl);
        if (CurrentCoroutine == null)
        {
            CurrentCoroutine = StartCoroutine(ChangeAlfa());
        }
    }

    public void StopLevelUp()
    {
        if(CurrentCoroutine != null)
        {
            StopCoroutine(CurrentCoroutine);
            CurrentCoroutine = null;
            // Stopping zeroes the alpha, so the panel is hidden rather than frozen mid-flash.
            charPanel.color = new Color(charPanel.color.r, charPanel.color.g, charPanel.color.b, 0);
            _costilFlashingRughtNow = false;
        }
    }

    IEnumerator ChangeAlfa()
    {
        _costilFlashingRughtNow = true;
        while (true)
        {
            // Alpha moves 0.06 per fixed step and bounces between 0.1 and 1: from 0.96 it clamps
            // to 1, which flips delta to -0.06.
            charPanel.color = new Color(charPanel.color.r, charPanel.color.g, charPanel.color.b, Mathf.Clamp(charPanel.color.a + delta, 0, 1));
            if (charPanel.color.a <= minAlpha)
            {
                delta = constDelta;
            }
            if (charPanel.color.a >= maxAlpha)
            {
                delta = -1 * constDelta;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    void Update()
    {
        if (CharParameters_Kostil.inst.ExpirencePoints > 0)
        {
            if(CurrentCoroutine == null)
            {
                CurrentCoroutine = StartCoroutine(ChangeAlfa());
            }       
        }
        else
        {
            StopLevelUp();
        }
    }
}

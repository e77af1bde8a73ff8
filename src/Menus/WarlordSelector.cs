/*
 * Cycles through the LoginMenuManager's startingHeroes. It shows the selected hero's sprite,
 * localized name and flavour text, and reports each change to analytics.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class WarlordSelector : MonoBehaviour
{
    public int currentHeroIndex { get; private set; }

    public LoginMenuManager manager;

    public TextMeshPro descriptionText;
    public TextMeshPro playerNameText;

    public SpriteRenderer warlordImage;

    public string[] randomNamesElf;
    public string[] randomNamesVampire;
    public string[] randomNamesOrc;

    void Start()
    {
        currentHeroIndex = 0;
    }

    public void NextHero()
    {
        UpdateWarlordIndex(1);
    }

    public void PreviousHero()
    {
        UpdateWarlordIndex(-1);
    }

    /// <summary>
    /// Wraps at both ends: with 3 heroes, going back from 0 gives 2 and going forward from 2 gives
    /// 0. startingHeroes must hold at least one hero, because the index is then used directly.
    /// </summary>
    private void UpdateWarlordIndex(int increment)
    {
        currentHeroIndex += increment;

        if (currentHeroIndex < 0)
        {
            currentHeroIndex = manager.startingHeroes.Count - 1;
        }
        if (currentHeroIndex >= manager.startingHeroes.Count)
        {
            currentHeroIndex = 0;
        }

        UpdateWarlordDisplayed();

        manager.playerData.GameAnalytics.SendChangeWarlordSelect(currentHeroIndex);
    }

    public void UpdateWarlordDisplayed()
    {
        warlordImage.sprite = manager.startingHeroes[currentHeroIndex].fullHeroSprite;

        playerNameText.text = manager.startingHeroes[currentHeroIndex].GetLocalizedCardName();
        // Coroutines cannot start on an inactive GameObject, so a hidden selector sets the text
        // directly with no fade.
        if (gameObject.activeSelf)
        {
            StartCoroutine(ChangeDescText(manager.startingHeroes[currentHeroIndex].GetLocalizedFlavourText()));
        }
        else
        {
            descriptionText.text = manager.startingHeroes[currentHeroIndex].GetLocalizedFlavourText();
        }
    }

    /// <summary>
    /// Fades the text out over introStepTime, swaps it while invisible, then fades it back in over
    /// half that time.
    /// </summary>
    IEnumerator ChangeDescText(string newText)
    {
        descriptionText.DOFade(0.0f, manager.introStepTime);

        yield return new WaitForSeconds(manager.introStepTime);

        descriptionText.text = newText;

        descriptionText.DOFade(1.0f, manager.introStepTime * 0.5f);

        yield return new WaitForSeconds(manager.introStepTime * 0.5f);
    }
}

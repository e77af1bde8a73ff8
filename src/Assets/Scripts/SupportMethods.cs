/*
 * Static, stateless helpers used across the game. Localization helpers build I2 key paths and
 * return the looked-up text. The event ones all pick the id the same way: EventTextFrom when it is
 * non-empty and UniqueId otherwise, so an event can show another event's text. Other helpers check
 * event and card states, change alpha on renderers and text, make random pack data and count
 * filled pack slots. The largest part is three fixed tables giving each card's position or tilt
 * from its index and the number of cards shown.
 */
using UnityEngine;
using DG.Tweening;
using PlayFab.ClientModels;
using UnityEngine.UI;
using TMPro;

public class SupportMethods
{


    /// <summary>
    /// Replaces every [[Name]] marker whose Name matches a DefinedTrait value with that trait's
    /// localized name from Card_Trait/Name, wrapped in &lt;b&gt; rich-text bold tags. For a
    /// DefinedTrait value X, "Gain [[X]]" becomes "Gain &lt;b&gt;" plus the Card_Trait/X text plus
    /// "&lt;/b&gt;". Markers that name no DefinedTrait stay in the text unchanged.
    /// </summary>
    public static string ModifyLocalization(string baseString) {
        // Null and empty input are returned as they came, so the Contains calls below never see
        // null.
        if (string.IsNullOrEmpty(baseString))
            return baseString;
        // Quick check before the loop: text with no "[[" skips walking every value of the enum.
        if (baseString.Contains("[[")){
            // Enum values turn into their declared names when concatenated, so each pass tests one
            // marker; Replace swaps all of its occurrences at once, so duplicate markers are
            // handled in one pass.
            foreach (DefinedTrait thisTrait in System.Enum.GetValues(typeof(DefinedTrait))) {
                if (baseString.Contains("[[" + thisTrait + "]]"))
                    baseString = baseString.Replace("[[" + thisTrait + "]]", "<b>" + I2.Loc.ScriptLocalization.Get("Card_Trait/" + thisTrait.ToString()) + "</b>");
            }

        }
        return baseString;
    }

    //helper methods for event names -=========================

    public static string GetLocalizedEventTitle(TimedEventMainData eventData)
    {
        string localizedTitle = string.Empty;
        // An event with no EventTextFrom uses its own UniqueId; otherwise the key uses the other
        // event's id, so two events can share one title. Key shape: Event_Description/<id>/Title.
        // eventData must not be null, since its fields are read without a check.
        if (string.IsNullOrEmpty(eventData.EventTextFrom))
        {
            localizedTitle = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.UniqueId + "/Title");
        }
        else //use the event override
        {
            localizedTitle = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.EventTextFrom + "/Title");
        }
        return localizedTitle;
    }
    

    /// <summary>
    /// Builds MainMenu/Leagues/Tier followed by the number with no separator, so tier 3 looks up
    /// MainMenu/Leagues/Tier3; the value is not range-checked.
    /// </summary>
    public static string GetLocalizedTierText(int tier) {
        string localizedTierText = I2.Loc.ScriptLocalization.Get("MainMenu/Leagues/Tier" + tier);
        return localizedTierText;
    }



    public static string GetLocalizedEventSubTitle(TimedEventMainData eventData)
    {
        string eventSubTitle = string.Empty;
        // Same id choice as the title helper, with the key ending in /SubTitle instead of /Title.
        if (string.IsNullOrEmpty(eventData.EventTextFrom))
        {
            eventSubTitle = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.UniqueId + "/SubTitle");
        }
        else //use the event override
        {
            eventSubTitle = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.EventTextFrom + "/SubTitle");
        }
        return eventSubTitle;
    }
    

    public static string GetLocalizedEventDesc(TimedEventMainData eventData)
    {
        string eventDesc = string.Empty;
        // Same id rule again, with the key ending in /Desc.
        if (string.IsNullOrEmpty(eventData.EventTextFrom))
        {
            eventDesc = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.UniqueId + "/Desc");
        }
        else //use the event override
        {
            eventDesc = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.EventTextFrom + "/Desc");
        }
        return eventDesc;
    }
    

    /// <summary>
    /// The stage number goes directly after StageName, so stage 2 of an event with UniqueId E and
    /// no override looks up Event_Description/E/StageName2. Whether stages count from 0 or 1
    /// depends only on what the caller passes.
    /// </summary>
    public static string GetLocalizedStageTitle(TimedEventMainData eventData, int stageNum) {
        string localizedTitle = string.Empty;
        if (string.IsNullOrEmpty(eventData.EventTextFrom)) {
            localizedTitle = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.UniqueId + "/StageName" + stageNum);
        } else //use the event override
          {
            localizedTitle = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.EventTextFrom + "/StageName"+ stageNum);
        }
        return localizedTitle;
    }

    /// <summary>
    /// Same as the stage title with StageDesc, so stage 2 gives a key ending in /StageDesc2.
    /// </summary>
    public static string GetLocalizedStageDesc(TimedEventMainData eventData, int stageNum) {
        string localizedDesc = string.Empty;
        if (string.IsNullOrEmpty(eventData.EventTextFrom)) {
            localizedDesc = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.UniqueId + "/StageDesc" + stageNum);
        }
        else //use the event override
          {
            localizedDesc = I2.Loc.ScriptLocalization.Get("Event_Description/" + eventData.EventTextFrom + "/StageDesc"+ stageNum);
        }
        return localizedDesc;
    }


    //=================================================================

    public static bool IsDisplayedEventActive(DisplayedEvent displayedEvent) {
        // Decided by event type: a ClosedDeck event counts as active as soon as anything has been
        // paid, even with no attempts left.
        if (displayedEvent.eventMainData.GetEventType() == TimedEventType.ClosedDeck && displayedEvent.eventPlayerData.AmountPaid > 0)
            return true;
        else if (displayedEvent.eventMainData.GetEventType() == TimedEventType.Tournament) {
            // if the player still has matches to play, or has completed the event but not consumed the rewards, count as active
            if (displayedEvent.eventPlayerData.AttemptsLeft > 0 || displayedEvent.eventPlayerData.EventCompletedFlag) {
                // Either condition is enough; with AttemptsLeft at 0 and the flag false, a
                // tournament drops to the final check, which then returns false.
                return true;
            }
        }

        // Every other case ends here, including ClosedDeck with AmountPaid of 0 and all other
        // event types: the event is active only while AttemptsLeft is above 0.
        return displayedEvent.eventPlayerData.AttemptsLeft > 0;
    }

    /// <summary>
    /// True for unit, hero and building; every other CardTypeOptions value, including targetedSpell
    /// and nonTargetSpell, gives false.
    /// </summary>
    public static bool IsUnitType(CardTypeOptions thisCardType) {
        if (thisCardType == CardTypeOptions.unit)
            return true;
        if (thisCardType == CardTypeOptions.hero)
            return true;
        if (thisCardType == CardTypeOptions.building)
            return true;

        return false;
    }

    //used to check if the element with the specified race should have a "race" plaque
    public static bool ShowRacePlaque(RawCardScript card) {
        // && binds tighter than ||, so there are two cases: a unit whose cardRace is not none, or
        // a targeted or non-targeted spell whose spellType is not normal. The parentheses around
        // the two spell types make the spellType test apply to both. Heroes and buildings never
        // get a plaque, and a unit's spellType plays no part.
        return ((card.cardType == CardTypeOptions.unit && card.cardRace != CardRace.none) ||
          (card.cardType == CardTypeOptions.targetedSpell || card.cardType == CardTypeOptions.nonTargetSpell) &&
          card.spellType != SpellType.normal);
    }

    /// <summary>
    /// Writes one Debug.Log line per cloud-script log entry, prefixed with its index, e.g. "0:
    /// message". A null result or a null Logs list returns without logging.
    /// </summary>
    public static void DisplayCloudScriptLogs(ExecuteCloudScriptResult scriptResult) {
        if (scriptResult == null || scriptResult.Logs == null)
            return;
        for (int i = 0; i < scriptResult.Logs.Count; i++) {
            Debug.Log(i + ": " + scriptResult.Logs[i].Message);
        }
    }
    
    public static void SetSpriteAlpha(SpriteRenderer image, float newAlpha) {
        // Color is a struct, so the value is copied, its alpha changed and the copy assigned back;
        // writing image.color.a directly does not compile. Red, green and blue stay as they were.
        Color tempColor = image.color;
        tempColor.a = newAlpha;
        image.color = tempColor;
    }


    public static void SetTextAlpha(TextMeshPro text, float newAlpha) {
        // Same copy, change and assign-back pattern as SetSpriteAlpha, for TextMeshPro text.
        Color tempColor = text.color;
        tempColor.a = newAlpha;
        text.color = tempColor;
    }

    //used when generating new box properties
    public static int[] GetNewBoxData() {
        // One entry per box slot; the length is GameStaticData.packBoxSize, so a size of 0 gives
        // an empty array.
        int[] newData = new int[GameStaticData.packBoxSize];
        for (int i = 0; i < newData.Length; i++) {
            // The int overload of Random.Range excludes its upper bound, so each entry lies from 0
            // to numDifferentPacks - 1, and values may repeat.
            newData[i] = UnityEngine.Random.Range(0, GameStaticData.numDifferentPacks);
        }
        return newData;
    }

    public static int CountAvailablePacks(bool[] emptySlots) {
        int count = 0;
        for (int i = 0; i < emptySlots.Length; i++) {
            // Counts the false entries, which are the slots that are not empty; {true, false,
            // false} gives 2 and an all-true array gives 0.
            if (!emptySlots[i])
                count++;
        }
        return count;
    }

    public static ShakeOptions GetShakeSize(CardScript card) {
        // Thresholds on currentAttack: 0 to 3 is small, 4 to 7 big, 8 and up huge; a negative
        // attack also returns small.
        if (card.currentAttack < 4)
            return ShakeOptions.small;
        else if (card.currentAttack < 8)
            return ShakeOptions.big;
        else
            return ShakeOptions.huge;

    }

    public static string TurnToAsterisk(string inputText) {
        // One asterisk per character, so "abc" becomes "***" and an empty string stays empty; null
        // input throws on Length.
        int length = inputText.Length;
        string asterisk = string.Empty;
        for (int i = 0; i < length; i++) {
            asterisk += "*";
        }
        return asterisk;
    }

    #region card draw positions

    //If the numbers seem arbitrary its because they are.
    public static Vector3 GetCardInHandPos(int cardIndex, int cardsInHand) {
        // Looks up a fixed table per hand size from 2 to 10. Index 0 is leftmost and x rises with
        // the index; from 5 cards on the outer cards sit near x ±3.7 to ±3.8, so larger hands sit
        // closer: about 1.85 apart at 5 cards and about 0.85 at 10. For 3 or more cards y peaks in
        // the middle, forming an arc, and z is -1 in every entry. Keep cardIndex within 0 to
        // cardsInHand - 1.
        switch (cardsInHand) {
            case 2:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-0.9f, 0.2f, -1f);
                    case 1:
                        return new Vector3(0.9f, 0.2f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                // A bad index logs an error and this break leaves the outer switch, so the method
                // returns Vector3.zero at the end instead of a table entry.
                break;
            case 3:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-2.1f, 0.2f, -1f);
                    case 1:
                        return new Vector3(0, 0.25f, -1f);
                    case 2:
                        return new Vector3(2.1f, 0.1f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 4:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-3f, 0.1f, -1f);
                    case 1:
                        return new Vector3(-1, 0.3f, -1f);
                    case 2:
                        return new Vector3(1, 0.3f, -1f);
                    case 3:
                        return new Vector3(3f, 0.08f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 5:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-3.7f, 0, -1f);
                    case 1:
                        return new Vector3(-1.85f, 0.25f, -1f);
                    case 2:
                        return new Vector3(0.05f, 0.33f, -1f);
                    case 3:
                        return new Vector3(1.95f, 0.25f, -1f);
                    case 4:
                        return new Vector3(3.7f, 0, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 6:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-3.7f, 0, -1f);
                    case 1:
                        return new Vector3(-2.25f, 0.2f, -1f);
                    case 2:
                        return new Vector3(-0.75f, 0.3f, -1f);
                    case 3:
                        return new Vector3(0.7f, 0.3f, -1f);
                    case 4:
                        return new Vector3(2.2f, 0.18f, -1f);
                    case 5:
                        return new Vector3(3.7f, -0.05f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 7:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-3.7f, -0.05f, -1f);
                    case 1:
                        return new Vector3(-2.5f, 0.15f, -1f);
                    case 2:
                        return new Vector3(-1.25f, 0.27f, -1f);
                    case 3:
                        return new Vector3(0, 0.3f, -1f);
                    case 4:
                        return new Vector3(1.25f, 0.23f, -1f);
                    case 5:
                        return new Vector3(2.5f, 0.1f, -1f);
                    case 6:
                        return new Vector3(3.7f, -0.15f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 8:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-3.7f, -0.12f, -1f);
                    case 1:
                        return new Vector3(-2.65f, 0.08f, -1f);
                    case 2:
                        return new Vector3(-1.6f, 0.22f, -1f);
                    case 3:
                        return new Vector3(-0.55f, 0.3f, -1f);
                    case 4:
                        return new Vector3(0.55f, 0.28f, -1f);
                    case 5:
                        return new Vector3(1.6f, 0.2f, -1f);
                    case 6:
                        return new Vector3(2.65f, 0.05f, -1f);
                    case 7:
                        return new Vector3(3.7f, -0.2f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 9:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(-3.8f, -0.15f, -1f);
                    case 1:
                        return new Vector3(-2.85f, 0.06f, -1f);
                    case 2:
                        return new Vector3(-1.9f, 0.2f, -1f);
                    case 3:
                        return new Vector3(-0.95f, 0.28f, -1f);
                    case 4:
                        return new Vector3(0f, 0.3f, -1f);
                    case 5:
                        return new Vector3(0.95f, 0.26f, -1f);
                    case 6:
                        return new Vector3(1.9f, 0.18f, -1f);
                    case 7:
                        return new Vector3(2.85f, 0.05f, -1f);
                    case 8:
                        return new Vector3(3.8f, -0.2f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 10:

                switch (cardIndex) {
                    case 0:
                        return new Vector3(-3.8f, -0.16f, -1f);
                    case 1:
                        return new Vector3(-2.95f, 0.04f, -1f);
                    case 2:
                        return new Vector3(-2.1f, 0.18f, -1f);
                    case 3:
                        return new Vector3(-1.25f, 0.28f, -1f);
                    case 4:
                        return new Vector3(-0.4f, 0.31f, -1f);
                    case 5:
                        return new Vector3(0.45f, 0.3f, -1f);
                    case 6:
                        return new Vector3(1.3f, 0.26f, -1f);
                    case 7:
                        return new Vector3(2.15f, 0.18f, -1f);
                    case 8:
                        return new Vector3(3f, 0.05f, -1f);
                    case 9:
                        return new Vector3(3.8f, -0.17f, -1f);
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;

            default:
                // Sizes without a table, such as 0, 1 or 11, all get the same centre position,
                // with no error logged.
                return new Vector3(0, 0.25f, -1f);
        }
        // Only reached after one of the logged index errors above.
        return Vector3.zero;
    }



    /// <summary>
    /// Returns a tilt in whole degrees from a table shaped like GetCardInHandPos. Small negative
    /// angles are written as 360 minus the amount, so 354 means -6. For the player, left cards tilt
    /// positive and right ones negative; the opponent's table goes the other way with its own
    /// values, e.g. 4 cards at index 1 give 4 for the player and 354 for the opponent. Middle cards
    /// of 3, 5, 7 and 9 card hands get 0 for both.
    /// </summary>
    public static int GetCardInHandRotation(int cardIndex, int cardsInHand, bool isPlayer) {

        switch (cardsInHand) {
            case 2:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 6 : 357;
                    case 1:
                        return isPlayer ? 354 : 3;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 3:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 7 : 355;
                    case 1:
                        return 0;
                    case 2:
                        return isPlayer ? 353 : 5;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 4:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 10 : 352;
                    case 1:
                        return isPlayer ? 4 : 354;
                    case 2:
                        return isPlayer ? 357 : 2;
                    case 3:
                        return isPlayer ? 350 : 8;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 5:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 12 : 350;
                    case 1:
                        return isPlayer ? 6 : 355;
                    case 2:
                        return 0;
                    case 3:
                        return isPlayer ? 354 : 4;
                    case 4:
                        return isPlayer ? 348 : 10;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 6:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 15 : 350;
                    case 1:
                        return isPlayer ? 8 : 354;
                    case 2:
                        return isPlayer ? 3 : 358;
                    case 3:
                        return isPlayer ? 358 : 2;
                    case 4:
                        return isPlayer ? 353 : 6;
                    case 5:
                        return isPlayer ? 346 : 10;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 7:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 15 : 347;
                    case 1:
                        return isPlayer ? 9 : 352;
                    case 2:
                        return isPlayer ? 4 : 355;
                    case 3:
                        return 0;
                    case 4:
                        return isPlayer ? 356 : 3;
                    case 5:
                        return isPlayer ? 351 : 6;
                    case 6:
                        return isPlayer ? 346 : 11;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 8:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 15 : 347;
                    case 1:
                        return isPlayer ? 11 : 352;
                    case 2:
                        return isPlayer ? 7 : 356;
                    case 3:
                        return isPlayer ? 3 : 358;
                    case 4:
                        return isPlayer ? 358 : 2;
                    case 5:
                        return isPlayer ? 353 : 5;
                    case 6:
                        return isPlayer ? 349 : 9;
                    case 7:
                        return isPlayer ? 342 : 13;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 9:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 17 : 345;
                    case 1:
                        return isPlayer ? 12 : 347;
                    case 2:
                        return isPlayer ? 8 : 352;
                    case 3:
                        return isPlayer ? 4 : 355;
                    case 4:
                        return 0;
                    case 5:
                        return isPlayer ? 357 : 2;
                    case 6:
                        return isPlayer ? 353 : 6;
                    case 7:
                        return isPlayer ? 348 : 10;
                    case 8:
                        return isPlayer ? 342 : 21;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            case 10:
                switch (cardIndex) {
                    case 0:
                        return isPlayer ? 20 : 345;
                    case 1:
                        return isPlayer ? 16 : 347;
                    case 2:
                        return isPlayer ? 11 : 351;
                    case 3:
                        return isPlayer ? 6 : 354;
                    case 4:
                        return isPlayer ? 3 : 357;
                    case 5:
                        return isPlayer ? 358 : 1;
                    case 6:
                        return isPlayer ? 355 : 3;
                    case 7:
                        return isPlayer ? 351 : 6;
                    case 8:
                        return isPlayer ? 347 : 9;
                    case 9:
                        return isPlayer ? 342 : 14;
                    default:
                        Debug.LogError("Error in method GetCardInHandPos, params: cardIndex = " + cardIndex + ", cardsInHand: " + cardsInHand);
                        break;
                }
                break;
            default:
                // Sizes without a table get no tilt and log no error.
                return 0;
        }
        // Only reached after a logged index error.
        return 0;
    }

    public static Vector3 GetCardInMulliganPos(int cardIndex, int cardsInMulligan) {
        // Every mulligan card shares this y and a z of 0, unlike the hand table's z of -1.
        float yValue = -0.2f;
        // Index 0 is on the right here (positive x), the reverse of the hand layout. Spacing
        // shrinks as the row grows: 4 apart for 2 or 3 cards, 3.6 for 4 and 3.1 for 5, e.g. 4
        // cards sit at 5.4, 1.8, -1.8 and -5.4.
        switch (cardsInMulligan) {
            case 2:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(2, yValue, 0);
                    case 1:
                        return new Vector3(-2f, yValue, 0);
                        
                }
                // The inner switches have no default, so an index outside the size leaves silently
                // and falls through to the centred position at the end, with no error logged.
                break;
            case 3:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(4f, yValue, 0);
                    case 1:
                        return new Vector3(0, yValue, 0);
                    case 2:
                        return new Vector3(-4f, yValue, 0);
                    
                }
                break;
            case 4:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(5.4f, yValue, 0);
                    case 1:
                        return new Vector3(1.8f, yValue, 0);
                    case 2:
                        return new Vector3(-1.8f, yValue, 0);
                    case 3:
                        return new Vector3(-5.4f, yValue, 0);
                    
                }
                break;
            case 5:
                switch (cardIndex) {
                    case 0:
                        return new Vector3(6.2f, yValue, 0);
                    case 1:
                        return new Vector3(3.1f, yValue, 0);
                    case 2:
                        return new Vector3(0, yValue, 0);
                    case 3:
                        return new Vector3(-3.1f, yValue, 0);
                    case 4:
                        return new Vector3(-6.2f, yValue, 0);
                    
                }
                break;
            default:
                // Sizes other than 2 to 5, such as 1, place the card at the centre.
                return new Vector3(0, yValue, 0);
        }
        return new Vector3(0, yValue, 0);
    }
    #endregion
}

/*
 * Tracks the units on the battlefield in two ordered lists, one per side, and maps each list index
 * to a slot from the left or right slot arrays, shifted by a device-dependent vertical offset. The
 * play, summon and take-over coroutines pick a slot with GetNextSlot, append the card to the side
 * that slot lies on, start tweens, and poll a shared animFlag until a tween completion clears it.
 * After removals, ReassembleMinions re-tweens units to the slot matching their list index. Cards
 * are also addressed by signed one-based indexes, negative for the left side and positive for the
 * right.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using System;

/// <summary>
/// Manages minions during battle
/// </summary>
public class MinionManager : MonoBehaviour {

    public float timeToMove = 0.40f;

    /// <summary>
    /// Supplies device offsets, global tuning values, per-side size ratios and the fear check used
    /// below.
    /// </summary>
    public BattleManager manager;

    /// <summary>
    /// Slot anchors per side; list index i selects anchor i, so each array's length caps how many
    /// units that side can hold.
    /// </summary>
    public Vector2[] leftSlotPos;
    public Vector2[] rightSlotPos;

    /// <summary>
    /// Extra vertical shift added to buildings' target y on placement and reassembly.
    /// </summary>
    public float buildingsOffset;

    /// <summary>
    /// Index i of a list is the unit meant for slot i of that side; gaps left by RemoveMinion
    /// persist on screen until ReassembleMinions re-tweens the units.
    /// </summary>
    private List<CardScript> leftMinions;
    private List<CardScript> rightMinions;

    /// <summary>
    /// Shared completion flag: each animating coroutine sets it, and the first tween to call
    /// FinishedAnim clears it, so overlapping animations share one flag.
    /// </summary>
    private bool animFlag;

    /// <summary>
    /// Every other member uses these lists, so they expect Start to have run first.
    /// </summary>
    void Start() {
        leftMinions = new List<CardScript>();
        rightMinions = new List<CardScript>();
    }

    public int GetRightMinionCount() {
        return rightMinions.Count;
    }

    public int GetLeftMinionCount() {
        return leftMinions.Count;
    }

    public Vector2 GetLeftSlotPos( int index ) {
        // The vertical offset is the device factor times a normalized aspect value; for example,
        // 0.5 * 0.2 adds 0.1 to the slot's y.
        float yExtraOffset = manager.DeviceVariables().unitYOffsetAdjFactor * GameStaticData.aspectAdjustNorm;
        return new Vector2( leftSlotPos[ index ].x, leftSlotPos[ index ].y + yExtraOffset );
    }
    public Vector2 GetRightSlotPos( int index ) {
        float yExtraOffset = manager.DeviceVariables().unitYOffsetAdjFactor * GameStaticData.aspectAdjustNorm;
        return new Vector2( rightSlotPos[ index ].x, rightSlotPos[ index ].y + yExtraOffset );
    }

    /// <summary>
    /// Animation for a minion being played from hand
    /// </summary>
    public IEnumerator PlayMinionFromHand( CardScript card, Vector2 pos, float timeToMove ) {

        Vector2 targetPos = GetNextSlot( pos, card.isPlayer );
        // The building offset changes only y after the slot is chosen, so it never affects which
        // side the card joins.
        if ( card.cardType == CardTypeOptions.building ) {
            targetPos = new Vector2( targetPos.x, targetPos.y + buildingsOffset );
        }

        // The side follows the slot's x: positive goes right, negative goes left, and exactly zero
        // goes right for the player's cards and left otherwise.
        if ( targetPos.x > 0 || ( targetPos.x == 0 && card.isPlayer ) ) {
            rightMinions.Add( card );
        }
        else {
            leftMinions.Add( card );
        }

        animFlag = true;

        // The card is reparented under this manager before the tweens start. Only the scale tween
        // signals completion, so the move and scale must share timeToMove to finish together.
        card.transform.parent = transform;
        card.transform.DOMove( targetPos, timeToMove, false );
        card.transform.DOScale( Vector3.one * manager.globalVars.unitSummonedSizeFactor, timeToMove ).OnComplete( FinishedAnim );
        // Polls every 0.1 seconds, so the coroutine can end up to a tenth of a second after the
        // tween.
        while ( animFlag ) {
            yield return new WaitForSeconds( 0.1f );
        }
    }

    /// <summary>
    /// Animation for a minion being summoned
    /// </summary>
    public IEnumerator SummonMinion( CardScript card, Vector2 pos, float timeToMove ) {

        Vector2 targetPos = GetNextSlot( pos, card.isPlayer );
        if ( card.cardType == CardTypeOptions.building ) {
            targetPos = new Vector2( targetPos.x, targetPos.y + buildingsOffset );
        }

        if ( targetPos.x > 0 || ( targetPos.x == 0 && card.isPlayer ) ) {
            rightMinions.Add( card );
        }
        else {
            leftMinions.Add( card );
        }

        animFlag = true;

        // Summoned units appear directly at the slot and only scale up with an elastic ease. The
        // final scale combines the in-play scale with the size ratio for the card's side.
        card.transform.position = targetPos;
        card.transform.parent = transform;
        card.transform.DOScale( Vector3.one * manager.globalVars.minionInPlayScale * manager.GetUnitSizeRatio( card.isPlayer ), timeToMove ).SetEase( Ease.OutElastic ).OnComplete( FinishedAnim);
        while ( animFlag ) {
            yield return new WaitForSeconds( 0.1f );
        }
    }

    /// <summary>
    /// Animation for a minion changing sides
    /// </summary>
    public IEnumerator TakeOverMinion( CardScript card, Vector2 pos, float timeToMove ) {

        Debug.Log( "TakeOverMinion " + card.cardName + " from " + pos );
        // Unlike playing or summoning, no building offset is applied to the target here.
        Vector2 targetPos = GetNextSlot( pos, card.isPlayer );

        if ( targetPos.x > 0 || ( targetPos.x == 0 && card.isPlayer ) ) {
            rightMinions.Add( card );
        }
        else {
            leftMinions.Add( card );
        }

        animFlag = true;

        card.transform.parent = transform;
        Debug.Log( "Moving " + card.cardName + " to pos " + targetPos );
        card.transform.DOMove( targetPos, timeToMove, false ).SetEase( Ease.InOutCubic );
        card.transform.DOScale( Vector3.one * manager.globalVars.minionInPlayScale * manager.GetUnitSizeRatio( card.isPlayer ), timeToMove ).SetEase( Ease.InOutCubic ).OnComplete( FinishedAnim );
        while ( animFlag ) {
            yield return new WaitForSeconds( 0.1f );
        }
    }

    /// <summary>
    /// Updates the reference to a minion for a given position
    /// </summary>
    public void ReplaceUnit( CardScript originalCard, CardScript newCard ) {

        Debug.Log( "Replacing unit " + originalCard.cardName + " with new card " + newCard.cardName + " in minionManager Player " );

        // The replacement takes over the original's list index, so it keeps the same side and
        // slot. Only the first match is replaced, and a card not found on either side is just
        // logged.
        newCard.transform.parent = transform;
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if (leftMinions[ i ] == originalCard ) {
                leftMinions[ i ] = newCard;
                Debug.Log( "Replaced in left position " + i );
                return;
            }
        }
        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ] == originalCard ) {
                rightMinions[ i ] = newCard;
                Debug.Log( "Replaced in right position " + i );
                return;
            }
        }
        Debug.LogError("Couldn't find card among units in play " + originalCard.cardName);
    }

    private Vector2 GetClosestSlotPos( Vector2 pos ) {
        float closestDist = 1000;
        Vector2 closestPos = Vector2.zero;
        for ( int i = 0; i < leftSlotPos.Length; ++i ) {
            if ( i >= leftMinions.Count ) {
                if ( Mathf.Abs( pos.x - GetLeftSlotPos( i ).x ) < closestDist ) {
                    closestPos = GetLeftSlotPos( i );
                    closestDist = Mathf.Abs( pos.x - GetLeftSlotPos( i ).x );
                }
            }
            if ( i >= rightMinions.Count ) {
                if ( Mathf.Abs( pos.x - GetRightSlotPos( i ).x ) < closestDist ) {
                    closestPos = GetRightSlotPos( i );
                    closestDist = Mathf.Abs( pos.x - GetRightSlotPos( i ).x );
                }
            }
        }
        return closestPos;
    }

    /// <summary>
    /// With nextSlotRequired 1, a full right side forces left and vice versa; otherwise the sign of
    /// pos.x picks the side. When pos.x is zero, the emptier side wins, and ties go right for the
    /// player and left for the opponent. Example: right holds 2, left holds 1, pos.x 0 returns left
    /// slot 1.
    /// </summary>
    public Vector2 GetNextSlot( Vector2 pos, bool isPlayer, int nextSlotRequired = 1 ) {

        if ( nextSlotRequired == 1 ) {

            if ( rightMinions.Count >= rightSlotPos.Length ) {
                Debug.Log( "Right hand side of field full of minions" );
                return GetLeftSlotPos( leftMinions.Count );
            }
            else if ( leftMinions.Count >= leftSlotPos.Length ) {
                Debug.Log( "Left hand side of field full of minions" );
                return GetRightSlotPos( rightMinions.Count );
            }
            else if ( pos.x > 0 ) {
                return rightMinions.Count < rightSlotPos.Length ? GetRightSlotPos( rightMinions.Count ) : GetLeftSlotPos( leftMinions.Count );
            }
            else if ( pos.x < 0 ) {
                return leftMinions.Count < leftSlotPos.Length ? GetLeftSlotPos( leftMinions.Count ) : GetRightSlotPos( rightMinions.Count );
            }
            else {
                if ( rightMinions.Count > leftMinions.Count ) {
                    return GetLeftSlotPos( leftMinions.Count );
                }
                else if ( leftMinions.Count > rightMinions.Count ) {
                    return GetRightSlotPos( rightMinions.Count );
                }
                else {
                    return isPlayer ? GetRightSlotPos( rightMinions.Count ) : GetLeftSlotPos( leftMinions.Count );
                }
            }
        } 

        // For larger requests, free slots are counted outward by index, visiting the side that
        // matches pos first at each index; the slot where the count reaches nextSlotRequired is
        // returned. Right index i is encoded as i+1 and left index i as -i-1. Example: pos.x > 0,
        // right holds 1, left holds 0, required 2: at i=0 left is free (count 1), and at i=1 right
        // is free (count 2), giving right slot 1.
        int nextSlot = 0;
        int count = 0;
        for ( int i = 0; i < Mathf.Max( rightSlotPos.Length, leftSlotPos.Length ); ++i ) {
            if ( pos.x > 0f || ( pos.x == 0f && isPlayer ) ) {
                if ( rightMinions.Count <= i ) {
                    nextSlot = i + 1;
                    ++count;
                    if ( count == nextSlotRequired ) {
                        break;
                    }
                }
                if ( leftMinions.Count <= i ) {
                    nextSlot = -i - 1;
                    ++count;
                    if ( count == nextSlotRequired ) {
                        break;
                    }
                }
            }
            else {
                if ( leftMinions.Count <= i ) {
                    nextSlot = -i - 1;
                    ++count;
                    if ( count == nextSlotRequired ) {
                        break;
                    }
                }
                if ( rightMinions.Count <= i ) {
                    nextSlot = i + 1;
                    ++count;
                    if ( count == nextSlotRequired ) {
                        break;
                    }
                }
            }
        }
        // Zero means the loop counted no free slot at all; this case is only logged.
        if ( nextSlot == 0 ) {
            Debug.LogError("GetNextSlot = 0 with isPlayer" + isPlayer + ", pos " + pos + ", nextSlotRequired " + nextSlotRequired + ", rightMinions.Count " + rightMinions.Count + ", leftMinions.Count " + leftMinions.Count);
        }

        // Decodes the signed value: -1 becomes left index 0, and 3 becomes right index 2.
        if ( nextSlot < 0 ) {
            return GetLeftSlotPos( -( nextSlot + 1 ) );
        }
        else {
            return GetRightSlotPos( nextSlot - 1 );
        }
    }

    /// <summary>
    /// Checks if there are at least as many free slots as numberOfSlotsNeeded. By default checks if there is at least one slot available.
    /// </summary>
    public bool IsAvailableSlot( int numberOfSlotsNeeded = 1 ) {
        // Counts across both sides, so it doesn't tell whether a particular side has room; for
        // example, 6 units in 8 slots allows 2 more but not 3.
        int totalUnits = ( rightMinions.Count + leftMinions.Count );
        int totalSlots = ( rightSlotPos.Length + leftSlotPos.Length );
        bool availableSlot = totalUnits + numberOfSlotsNeeded <= totalSlots;
        return availableSlot;
    }

    /// <summary>
    /// Returns the number of available slots across left and right sides
    /// </summary>
    public int AvailableSlotsCount() {
        return ( rightSlotPos.Length - rightMinions.Count ) + ( leftSlotPos.Length - leftMinions.Count );
    }

    /// <summary>
    /// Remove gaps between minions in the field
    /// </summary>
    public IEnumerator ReassembleMinions() {

        // Runs only when some unit is in the inPlay state, but then every listed unit is moved,
        // whatever its state.
        if ( GetNumMinionsInPlay() > 0 ) {
            animFlag = true;
            for ( int i = 0; i < leftMinions.Count; ++i ) {
                Vector2 leftTargetPos = GetLeftSlotPos( i );
                if ( leftMinions[ i ].cardType == CardTypeOptions.building ) {
                    leftTargetPos = new Vector2( leftTargetPos.x, leftTargetPos.y + buildingsOffset );
                }

                // Each unit targets the slot for its current list index, so units after a removed
                // one move down one slot index. The card is told its new position immediately,
                // before the tween ends.
                leftMinions[ i ].transform.DOMove( leftTargetPos, manager.globalVars.minionReassembleTime, false ).OnComplete( FinishedAnim );
                leftMinions[ i ].UpdateMinionInPlayPosition( leftTargetPos );
            }
            for ( int i = 0; i < rightMinions.Count; ++i ) {
                Vector2 rightTargetPos = GetRightSlotPos( i );
                if ( rightMinions[ i ].cardType == CardTypeOptions.building ) {
                    rightTargetPos = new Vector2( rightTargetPos.x, rightTargetPos.y + buildingsOffset );
                }

                rightMinions[ i ].transform.DOMove( rightTargetPos, manager.globalVars.minionReassembleTime, false ).OnComplete( FinishedAnim );
                rightMinions[ i ].UpdateMinionInPlayPosition( rightTargetPos );
            }
            // Every tween calls FinishedAnim, so the wait ends when the first one completes, not
            // the last.
            while ( animFlag ) {
                yield return new WaitForSeconds( 0.1f );
            }
        }
    }

    private void FinishedAnim() {
        animFlag = false;
    }

    /// <summary>
    /// Counts only inPlay, so inPlayAttacking units are excluded here, unlike in GetMinionList.
    /// </summary>
    private int GetNumMinionsInPlay() {
        int count = 0;
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ].cardState == CardStateOptions.inPlay ) {
                ++count;
            }
        }
        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ].cardState == CardStateOptions.inPlay ) {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Same loop as BroadcastActivateMinion: left side first, then right.
    /// </summary>
    public void ActivateMinions( bool isPlayerTurn ) {
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            leftMinions[ i ].ActivateMinion( isPlayerTurn );
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            rightMinions[ i ].ActivateMinion( isPlayerTurn );
        }
    }

    /// <summary>
    /// The card is searched for on both sides, and its removal shifts later units down one index in
    /// that list until ReassembleMinions moves them on screen.
    /// </summary>
    public void RemoveMinion( CardScript deadMinion ) {

        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ] == deadMinion ) {
                leftMinions.Remove( deadMinion );
            }
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ] == deadMinion ) {
                rightMinions.Remove( deadMinion );
            }
        }
    }

    /// <summary>
    /// Returns the list of units in play
    /// </summary>
    public List<CardScript> GetMinionList() {

        // Keeps units in inPlay or inPlayAttacking and sorts them by orderInPlay, so the result
        // follows play order rather than side or slot.
        List<CardScript> minionList = new List<CardScript>();
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ].cardState == CardStateOptions.inPlay || leftMinions[ i ].cardState == CardStateOptions.inPlayAttacking ) {
                minionList.Add( leftMinions[ i ] );
            }
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ].cardState == CardStateOptions.inPlay || rightMinions[ i ].cardState == CardStateOptions.inPlayAttacking ) {
                minionList.Add( rightMinions[ i ] );
            }
        }
        minionList = minionList.OrderBy( card => card.orderInPlay ).ToList();
        return minionList;
    }

    /// <summary>
    /// Returns the list of minions and/or buildings in play
    /// </summary>
    public List<CardScript> GetUnitList( bool inclMinions, bool inclBuildings ) {

        // Keeps list order, left side then right, without sorting; a card whose type is neither
        // minion nor building is never included.
        List<CardScript> minionList = new List<CardScript>();
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ].cardState == CardStateOptions.inPlay || leftMinions[ i ].cardState == CardStateOptions.inPlayAttacking ) {
                if ( ( ( leftMinions[ i ].cardType == CardTypeOptions.minion ) && inclMinions ) || ( ( leftMinions[ i ].cardType == CardTypeOptions.building ) && inclBuildings ) ) {
                        minionList.Add( leftMinions[ i ] );
                }
            }
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ].cardState == CardStateOptions.inPlay || rightMinions[ i ].cardState == CardStateOptions.inPlayAttacking ) {
                if ( ( ( rightMinions[ i ].cardType == CardTypeOptions.minion ) && inclMinions ) || ( ( rightMinions[ i ].cardType == CardTypeOptions.building ) && inclBuildings ) ) {
                    minionList.Add( rightMinions[ i ] );
                }
            }
        }
        return minionList;
    }

    /// <summary>
    /// Inform the minions in play of the start/end of a turn
    /// </summary>
    public void BroadcastTurnStart( bool playerTurn ) {

        // The left side is notified before the right, which fixes the order in which turn hooks
        // fire.
        Debug.Log("Informing minions in play of turnStart; isPlayer turn " + playerTurn );
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            leftMinions[ i ].OnTurnStart( playerTurn );
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            rightMinions[ i ].OnTurnStart( playerTurn );
        }
    }

    public void BroadcastTurnEnd( bool playerTurn ) {
        Debug.Log("Informing minions in play of endTurn; isPlayer turn " + playerTurn );
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            leftMinions[ i ].OnTurnEnd( playerTurn );
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            rightMinions[ i ].OnTurnEnd( playerTurn );
        }
    }

    public void BroadcastActivateMinion( bool playerTurn ) {
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            leftMinions[ i ].ActivateMinion( playerTurn );
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            rightMinions[ i ].ActivateMinion( playerTurn );
        }
    }

    /// <summary>
    /// True as soon as any unit on either side reports IsBlocker; no state or owner filter is
    /// applied.
    /// </summary>
    public bool IsThereBlocker() {
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ].IsBlocker() ) {
                return true;
            }
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ].IsBlocker() ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stealthed bodyguards are not counted.
    /// </summary>
    public bool IsThereBodyguard() {
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ].currentBodyguard && !leftMinions[i].stealth ) {
                return true;
            }
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ].currentBodyguard && !rightMinions[ i ].stealth ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Check if there is a bodyguard that can align against the active unit, taking into consideration things like fear effects
    /// </summary>
    public bool IsThereBodyguardForAttack( CardScript attacker ) {
        // Also skips bodyguards for which manager.SuffersFear(attacker, unit) is true, so the
        // result can differ from IsThereBodyguard.
        for ( int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ].currentBodyguard && !leftMinions[ i ].stealth && !manager.SuffersFear(attacker, leftMinions[i]) ) {
                return true;
            }
        }

        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ].currentBodyguard && !rightMinions[ i ].stealth && !manager.SuffersFear( attacker, rightMinions[ i ] ) ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the index of a given card in play. Negative if on left side, positive if on right side
    /// </summary>
    public int GetIndexOfCard( CardScript card ) {
        // Example: left index 0 gives -1 and right index 2 gives 3; a result of 0 means the card
        // is on neither side.
        for (int i = 0; i < leftMinions.Count; ++i ) {
            if ( leftMinions[ i ] == card ) {
                return -( i + 1 );
            }
        }
        for ( int i = 0; i < rightMinions.Count; ++i ) {
            if ( rightMinions[ i ] == card ) {
                return ( i + 1 );
            }
        }
        return 0 ;
    }

    /// <summary>
    /// Returns the card in a given position. Negative indexes for left side, positive indexes for right side
    /// </summary>
    public CardScript GetCardInPos( int indexInPlay ) {
        Debug.Log( "Getting card in pos " + indexInPlay + ", cards on right side: " + rightMinions.Count + " and on left " + leftMinions.Count );

        // Inverse of GetIndexOfCard: 3 reads rightMinions[2] and -1 reads leftMinions[0].
        // Out-of-range values and 0 log an error and return null.
        if ( indexInPlay > 0 ) {
            if ( indexInPlay > rightMinions.Count ) {
                Debug.LogError( "GetCardInPos with indexInPlay " + indexInPlay + " higher than rightMinions.Count " + rightMinions.Count );
                return null;
            }
            return rightMinions[ indexInPlay - 1 ];
        }
        else if ( indexInPlay < 0 ) {
            if ( -indexInPlay > leftMinions.Count ) {
                Debug.LogError( "GetCardInPos with indexInPlay " + indexInPlay + " higher than leftMinions.Count " + leftMinions.Count );
                return null;
            }
            return leftMinions[ -indexInPlay - 1 ];
        }
        Debug.LogError( "Can't find unit in play with index " + indexInPlay );
        return null;
    }
}

/*
 * On each enable, starts the Circle clip on one Animation and fly on the other.
 */
using UnityEngine;

public class DragonAnimator : MonoBehaviour {

    public Animation mainAnimation;
    public Animation subAnimation;

    void OnEnable () {
        mainAnimation.Play("Circle");
        subAnimation.Play("fly");
    }
}

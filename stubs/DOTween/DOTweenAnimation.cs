// Stand-in for DOTween Pro's DOTweenAnimation component: builds its tween from its fields, plays it on start or on DOPlay, kills it on DOKill.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType
    {
        None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, Text, PunchPosition, PunchRotation, PunchScale,
        ShakePosition, ShakeRotation, ShakeScale
    }
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public class DOTweenAnimation : MonoBehaviour
    {
        public bool targetIsSelf = true;
        public GameObject targetGO;
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public AnimationCurve easeCurve;
        public LoopType loopType = LoopType.Restart;
        public int loops = 1;
        public string id = "";
        public bool isRelative;
        public bool isFrom;
        public bool isIndependentUpdate;
        public bool autoKill = true;
        public bool isActive = true;
        public bool isValid = true;
        public DOTweenAnimationType animationType;
        public bool autoPlay = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1, 1, 1, 1);
        public string endValueString = "";
        public bool optionalBool0;
        public float optionalFloat0;
        public int optionalInt0;
        public RotateMode optionalRotationMode = RotateMode.Fast;
        public bool hasOnStart, hasOnPlay, hasOnUpdate, hasOnStepComplete, hasOnComplete, hasOnTweenCreated, hasOnRewind;
        public UnityEvent onStart, onPlay, onUpdate, onStepComplete, onComplete, onTweenCreated, onRewind;

        public Tween tween;

        void Awake()
        {
            if (!isActive || !isValid) return;
            CreateTween();
        }

        void OnDestroy()
        {
            if (tween != null && tween.IsActive()) tween.Kill();
            tween = null;
        }

        public void CreateTween()
        {
            GameObject go = targetIsSelf || targetGO == null ? gameObject : targetGO;
            Transform tr = go.transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: tween = tr.DOMove(endValueV3, duration, optionalBool0); break;
                case DOTweenAnimationType.LocalMove: tween = tr.DOLocalMove(endValueV3, duration, optionalBool0); break;
                case DOTweenAnimationType.Rotate: tween = tr.DORotate(endValueV3, duration, optionalRotationMode); break;
                case DOTweenAnimationType.LocalRotate: tween = tr.DOLocalRotate(endValueV3, duration, optionalRotationMode); break;
                case DOTweenAnimationType.Scale: tween = tr.DOScale(optionalBool0 ? new Vector3(endValueFloat, endValueFloat, endValueFloat) : endValueV3, duration); break;
                case DOTweenAnimationType.PunchPosition: tween = tr.DOPunchPosition(endValueV3, duration, optionalInt0, optionalFloat0, optionalBool0); break;
                case DOTweenAnimationType.PunchRotation: tween = tr.DOPunchRotation(endValueV3, duration, optionalInt0, optionalFloat0); break;
                case DOTweenAnimationType.PunchScale: tween = tr.DOPunchScale(endValueV3, duration, optionalInt0, optionalFloat0); break;
                case DOTweenAnimationType.ShakePosition: tween = tr.DOShakePosition(duration, endValueV3, optionalInt0, optionalFloat0, optionalBool0); break;
                case DOTweenAnimationType.ShakeRotation: tween = tr.DOShakeRotation(duration, endValueV3, optionalInt0, optionalFloat0); break;
                case DOTweenAnimationType.ShakeScale: tween = tr.DOShakeScale(duration, endValueV3, optionalInt0, optionalFloat0); break;
                case DOTweenAnimationType.Color: tween = ColorTween(go, false); break;
                case DOTweenAnimationType.Fade: tween = ColorTween(go, true); break;
                case DOTweenAnimationType.Text: tween = TextTween(go); break;
                default: tween = null; break;
            }
            if (tween == null) return;
            if (isFrom && tween is Tweener) ((Tweener)tween).From(isRelative);
            else tween.SetRelative(isRelative);
            tween.SetTarget(gameObject).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill).OnKill(() => tween = null);
            if (isIndependentUpdate) tween.SetUpdate(true);
            if (easeType == Ease.INTERNAL_Custom && easeCurve != null) tween.SetEase(easeCurve);
            else tween.SetEase(easeType);
            if (!string.IsNullOrEmpty(id)) tween.SetId(id);
            if (hasOnStart && onStart != null) tween.OnStart(onStart.Invoke);
            if (hasOnPlay && onPlay != null) tween.OnPlay(onPlay.Invoke);
            if (hasOnUpdate && onUpdate != null) tween.OnUpdate(onUpdate.Invoke);
            if (hasOnStepComplete && onStepComplete != null) tween.OnStepComplete(onStepComplete.Invoke);
            if (hasOnComplete && onComplete != null) tween.OnComplete(onComplete.Invoke);
            if (hasOnRewind && onRewind != null) tween.OnRewind(onRewind.Invoke);
            if (autoPlay) tween.Play(); else tween.Pause();
            if (hasOnTweenCreated && onTweenCreated != null) onTweenCreated.Invoke();
        }

        /// <summary>
        /// Only SpriteRenderer, TMP_Text, Graphic and CanvasGroup targets are tried, in that order,
        /// and a CanvasGroup only fades. Any other target gives no tween, whereas DOTween Pro's
        /// component also colours and fades targets such as a Renderer's material or a Light.
        /// </summary>
        private Tween ColorTween(GameObject go, bool fade)
        {
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null) return fade ? (Tween)sr.DOFade(endValueFloat, duration) : sr.DOColor(endValueColor, duration);
            TMP_Text tmp = go.GetComponent<TMP_Text>();
            if (tmp != null) return fade ? (Tween)tmp.DOFade(endValueFloat, duration) : tmp.DOColor(endValueColor, duration);
            Graphic g = go.GetComponent<Graphic>();
            if (g != null) return fade ? (Tween)g.DOFade(endValueFloat, duration) : g.DOColor(endValueColor, duration);
            CanvasGroup cg = go.GetComponent<CanvasGroup>();
            if (cg != null && fade) return cg.DOFade(endValueFloat, duration);
            return null;
        }

        private Tween TextTween(GameObject go)
        {
            TMP_Text tmp = go.GetComponent<TMP_Text>();
            // No scramble mode is passed, unlike DOTween Pro's component, which hands its
            // configured ScrambleMode to DOText.
            if (tmp != null) return tmp.DOText(endValueString, duration, optionalBool0);
            Text text = go.GetComponent<Text>();
            if (text != null) return text.DOText(endValueString, duration, optionalBool0);
            return null;
        }

        public void DOPlay() { DOTween.Play(gameObject); }
        public void DOKill() { DOTween.Kill(gameObject); tween = null; }
    }
}

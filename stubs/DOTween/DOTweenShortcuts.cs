// Stand-in for DOTween (DG.Tweening ShortcutExtensions and modules): DO* shortcuts for Transform, sprite renderers, CanvasGroup, UI, TextMeshPro.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static T Targeted<T>(T t, object target) where T : Tween { t.target = target; return t; }

        private static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v; }

        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Targeted(TweenFactory.Vector(() => target.position, x => target.position = Snap(x, snapping), endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Targeted(TweenFactory.Axis(() => target.position, x => target.position = Snap(x, snapping), 0, endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Targeted(TweenFactory.Axis(() => target.position, x => target.position = Snap(x, snapping), 1, endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Targeted(TweenFactory.Vector(() => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Targeted(TweenFactory.Axis(() => target.localPosition, x => target.localPosition = Snap(x, snapping), 1, endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Targeted(TweenFactory.Vector(() => target.localScale, x => target.localScale = x, endValue, duration), target);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Targeted(TweenFactory.Axis(() => target.localScale, x => target.localScale = x, 0, endValue, duration), target);
        }

        public static TweenerCore<Quaternion> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
                return Targeted(TweenFactory.Rotation(() => target.localRotation, x => target.localRotation = x, endValue, duration, mode), target);
            return Targeted(TweenFactory.Rotation(() => target.rotation, x => target.rotation = x, endValue, duration, mode), target);
        }

        public static TweenerCore<Quaternion> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Targeted(TweenFactory.Rotation(() => target.localRotation, x => target.localRotation = x, endValue, duration, mode), target);
        }

        public static TweenerCore<Vector3> DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Targeted(TweenFactory.Punch(() => target.localPosition, x => target.localPosition = Snap(x, snapping), punch, duration, vibrato, elasticity), target);
        }

        public static TweenerCore<Vector3> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Targeted(TweenFactory.Punch(() => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity), target);
        }

        public static TweenerCore<Vector3> DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Targeted(TweenFactory.Punch(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), punch, duration, vibrato, elasticity), target);
        }

        public static TweenerCore<Vector3> DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Targeted(TweenFactory.Shake(() => target.localPosition, x => target.localPosition = Snap(x, snapping), duration, strength, vibrato, randomness, fadeOut), target);
        }

        public static TweenerCore<Vector3> DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return Targeted(TweenFactory.Shake(() => target.localScale, x => target.localScale = x, duration, strength, vibrato, randomness, fadeOut), target);
        }

        public static TweenerCore<Vector3> DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return Targeted(TweenFactory.Shake(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), duration, strength, vibrato, randomness, fadeOut), target);
        }

        public static TweenerCore<Vector3> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathMode, resolution and gizmoColor are ignored here; in DOTween, resolution sets
            // how finely curved path types are subdivided, pathMode shapes orientation along the
            // path, and gizmoColor only tints the path gizmo in the editor.
            return Targeted(TweenFactory.Path(() => target.position, x => target.position = x, path, duration, pathType), target);
        }

        public static TweenerCore<Color> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Targeted(TweenFactory.Colour(() => target.color, x => target.color = x, endValue, duration), target);
        }

        public static TweenerCore<float> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Targeted(TweenFactory.Alpha(() => target.color, x => target.color = x, endValue, duration), target);
        }

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Targeted(TweenFactory.Float(() => target.alpha, x => target.alpha = x, endValue, duration), target);
        }

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Targeted(TweenFactory.Colour(() => target.color, x => target.color = x, endValue, duration), target);
        }

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
        {
            return Targeted(TweenFactory.Alpha(() => target.color, x => target.color = x, endValue, duration), target);
        }

        public static TweenerCore<string> DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled, scrambleMode and scrambleChars are ignored, so tags are not handled
            // specially and no scrambled characters appear; DOTween's DOText interprets rich-text
            // tags while revealing and can fill the unrevealed part with random characters.
            return Targeted(TweenFactory.Text(() => target.text, x => target.text = x, endValue, duration), target);
        }

        public static TweenerCore<Color> DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return Targeted(TweenFactory.Colour(() => target.color, x => target.color = x, endValue, duration), target);
        }

        public static TweenerCore<float> DOFade(this TMP_Text target, float endValue, float duration)
        {
            return Targeted(TweenFactory.Alpha(() => target.color, x => target.color = x, endValue, duration), target);
        }

        public static TweenerCore<string> DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // The same three text options are ignored for TextMeshPro labels too.
            return Targeted(TweenFactory.Text(() => target.text, x => target.text = x, endValue, duration), target);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}

// Stand-in for DOTween's shortcut extensions (DG.Tweening), written from the game's callers.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcuts: each reads its start value when the tween starts. Snapping (always false in the game) is not done;
    /// shakes and punches are deterministic (randomness unused) and end on the start value.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform p_transform, Vector3 p_endValue, float p_duration)
        {
            return To(p_transform, () => p_transform.localScale, p_v => p_transform.localScale = p_v, p_endValue, p_duration);
        }

        public static Tweener DOScale(this Transform p_transform, float p_endValue, float p_duration)
        {
            return p_transform.DOScale(new Vector3(p_endValue, p_endValue, p_endValue), p_duration);
        }

        public static Tweener DOScaleX(this Transform p_transform, float p_endValue, float p_duration)
        {
            return ToAxis(p_transform, () => p_transform.localScale, p_v => p_transform.localScale = p_v, 0, p_endValue, p_duration);
        }

        public static Tweener DOScaleY(this Transform p_transform, float p_endValue, float p_duration)
        {
            return ToAxis(p_transform, () => p_transform.localScale, p_v => p_transform.localScale = p_v, 1, p_endValue, p_duration);
        }

        public static Tweener DOMove(this Transform p_transform, Vector3 p_endValue, float p_duration, bool p_snapping = false)
        {
            return To(p_transform, () => p_transform.position, p_v => p_transform.position = p_v, p_endValue, p_duration);
        }

        public static Tweener DOMoveX(this Transform p_transform, float p_endValue, float p_duration, bool p_snapping = false)
        {
            return ToAxis(p_transform, () => p_transform.position, p_v => p_transform.position = p_v, 0, p_endValue, p_duration);
        }

        public static Tweener DOMoveY(this Transform p_transform, float p_endValue, float p_duration, bool p_snapping = false)
        {
            return ToAxis(p_transform, () => p_transform.position, p_v => p_transform.position = p_v, 1, p_endValue, p_duration);
        }

        public static Tweener DOLocalMove(this Transform p_transform, Vector3 p_endValue, float p_duration, bool p_snapping = false)
        {
            return To(p_transform, () => p_transform.localPosition, p_v => p_transform.localPosition = p_v, p_endValue, p_duration);
        }

        public static Tweener DOLocalMoveX(this Transform p_transform, float p_endValue, float p_duration, bool p_snapping = false)
        {
            return ToAxis(p_transform, () => p_transform.localPosition, p_v => p_transform.localPosition = p_v, 0, p_endValue, p_duration);
        }

        public static Tweener DOLocalMoveY(this Transform p_transform, float p_endValue, float p_duration, bool p_snapping = false)
        {
            return ToAxis(p_transform, () => p_transform.localPosition, p_v => p_transform.localPosition = p_v, 1, p_endValue, p_duration);
        }

        /// <summary>RotateMode.Fast: each Euler angle takes the short way round.</summary>
        public static Tweener DORotate(this Transform p_transform, Vector3 p_endValue, float p_duration, RotateMode p_mode = RotateMode.Fast)
        {
            // p_mode is ignored, so every mode turns the short way; in DOTween, FastBeyond360 and
            // the other modes can turn past 180 or 360 degrees.
            return Rotate(p_transform, () => p_transform.eulerAngles, p_v => p_transform.eulerAngles = p_v, p_endValue, p_duration);
        }

        public static Tweener DOLocalRotate(this Transform p_transform, Vector3 p_endValue, float p_duration, RotateMode p_mode = RotateMode.Fast)
        {
            return Rotate(p_transform, () => p_transform.localEulerAngles, p_v => p_transform.localEulerAngles = p_v, p_endValue, p_duration);
        }

        /// <summary>Blendable: adds its change each step, so other tweens on the same value add up.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform p_transform, Vector3 p_byValue, float p_duration, bool p_snapping = false)
        {
            return By(p_transform, p_v => p_transform.localPosition += p_v, p_byValue, p_duration);
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform p_transform, Vector3 p_byValue, float p_duration, RotateMode p_mode = RotateMode.Fast)
        {
            // p_mode is ignored here too, and the change is added to the Euler angles each step.
            return By(p_transform, p_v => p_transform.localEulerAngles += p_v, p_byValue, p_duration);
        }

        public static Tweener DOPunchScale(this Transform p_transform, Vector3 p_punch, float p_duration, int p_vibrato = 10, float p_elasticity = 1f)
        {
            return new Tweener(p_transform, p_duration, () =>
            {
                Vector3 start = p_transform.localScale;
                return p_t =>
                {
                    float wave = Wave(p_t, p_vibrato + 1, true);
                    p_transform.localScale = start + p_punch * (wave < 0f ? wave * p_elasticity : wave);
                };
            });
        }

        public static Tweener DOShakePosition(this Transform p_transform, float p_duration, float p_strength = 1f, int p_vibrato = 10, float p_randomness = 90f, bool p_snapping = false, bool p_fadeOut = true)
        {
            return Shake(p_transform, () => p_transform.localPosition, p_v => p_transform.localPosition = p_v, new Vector3(p_strength, p_strength, 0f), p_duration, p_vibrato, p_fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform p_transform, float p_duration, float p_strength = 90f, int p_vibrato = 10, float p_randomness = 90f, bool p_fadeOut = true)
        {
            return p_transform.DOShakeRotation(p_duration, new Vector3(p_strength, p_strength, p_strength), p_vibrato, p_randomness, p_fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform p_transform, float p_duration, Vector3 p_strength, int p_vibrato = 10, float p_randomness = 90f, bool p_fadeOut = true)
        {
            return Shake(p_transform, () => p_transform.localEulerAngles, p_v => p_transform.localEulerAngles = p_v, p_strength, p_duration, p_vibrato, p_fadeOut);
        }

        public static Tweener DOShakeScale(this Transform p_transform, float p_duration, float p_strength = 1f, int p_vibrato = 10, float p_randomness = 90f, bool p_fadeOut = true)
        {
            return Shake(p_transform, () => p_transform.localScale, p_v => p_transform.localScale = p_v, new Vector3(p_strength, p_strength, p_strength), p_duration, p_vibrato, p_fadeOut);
        }

        public static Tweener DOAnchorPos(this RectTransform p_transform, Vector2 p_endValue, float p_duration, bool p_snapping = false)
        {
            return new Tweener(p_transform, p_duration, () =>
            {
                Vector2 start = p_transform.anchoredPosition;
                return p_t => p_transform.anchoredPosition = new Vector2(Lerp(start.x, p_endValue.x, p_t), Lerp(start.y, p_endValue.y, p_t));
            });
        }

        public static Tweener DOFade(this SpriteRenderer p_renderer, float p_endValue, float p_duration)
        {
            return Fade(p_renderer, () => p_renderer.color, p_c => p_renderer.color = p_c, p_endValue, p_duration);
        }

        public static Tweener DOFade(this Image p_image, float p_endValue, float p_duration)
        {
            return Fade(p_image, () => p_image.color, p_c => p_image.color = p_c, p_endValue, p_duration);
        }

        public static Tweener DOFillAmount(this Image p_image, float p_endValue, float p_duration)
        {
            return new Tweener(p_image, p_duration, () =>
            {
                float start = p_image.fillAmount;
                return p_t => p_image.fillAmount = Lerp(start, p_endValue, p_t);
            });
        }

        /// <summary>From p_startValue (not read) to p_endValue: ca is the start colour, cb the end colour.</summary>
        public static Tweener DOColor(this LineRenderer p_renderer, Color2 p_startValue, Color2 p_endValue, float p_duration)
        {
            return new Tweener(p_renderer, p_duration, () => p_t =>
            {
                p_renderer.startColor = Lerp(p_startValue.ca, p_endValue.ca, p_t);
                p_renderer.endColor = Lerp(p_startValue.cb, p_endValue.cb, p_t);
            });
        }

        /// <summary>Kills the running tweens whose target is p_target (not those inside a Sequence).</summary>
        public static int DOKill(this Component p_target, bool p_complete = false)
        {
            return TweenRunner.ForTarget(p_target, true, p_complete);
        }

        /// <summary>Sends the running tweens of p_target back to their start values and pauses them.</summary>
        public static int DORewind(this Component p_target)
        {
            return TweenRunner.ForTarget(p_target, false, false);
        }

        internal static float Lerp(float p_a, float p_b, float p_t)
        {
            return p_t == 1f ? p_b : p_a + (p_b - p_a) * p_t;
        }

        private static Vector3 Lerp(Vector3 p_a, Vector3 p_b, float p_t)
        {
            return new Vector3(Lerp(p_a.x, p_b.x, p_t), Lerp(p_a.y, p_b.y, p_t), Lerp(p_a.z, p_b.z, p_t));
        }

        private static Color Lerp(Color p_a, Color p_b, float p_t)
        {
            return new Color(Lerp(p_a.r, p_b.r, p_t), Lerp(p_a.g, p_b.g, p_t), Lerp(p_a.b, p_b.b, p_t), Lerp(p_a.a, p_b.a, p_t));
        }

        private static Tweener To(Component p_target, Func<Vector3> p_get, Action<Vector3> p_set, Vector3 p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                Vector3 start = p_get();
                return p_t => p_set(Lerp(start, p_endValue, p_t));
            });
        }

        /// <summary>The colour's alpha only; the other channels are left as they are.</summary>
        private static Tweener Fade(Component p_target, Func<Color> p_get, Action<Color> p_set, float p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                float start = p_get().a;
                return p_t =>
                {
                    Color c = p_get();
                    c.a = Lerp(start, p_endValue, p_t);
                    p_set(c);
                };
            });
        }

        /// <summary>One axis (0 x, 1 y) of a vector; the other axes are left as they are.</summary>
        private static Tweener ToAxis(Component p_target, Func<Vector3> p_get, Action<Vector3> p_set, int p_axis, float p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                float start = p_axis == 0 ? p_get().x : p_get().y;
                return p_t =>
                {
                    Vector3 v = p_get();
                    if (p_axis == 0)
                        v.x = Lerp(start, p_endValue, p_t);
                    else
                        v.y = Lerp(start, p_endValue, p_t);
                    p_set(v);
                };
            });
        }

        private static Tweener Rotate(Component p_target, Func<Vector3> p_get, Action<Vector3> p_set, Vector3 p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                Vector3 start = p_get();
                Vector3 turn = new Vector3(Turn(start.x, p_endValue.x), Turn(start.y, p_endValue.y), Turn(start.z, p_endValue.z));
                return p_t => p_set(p_t == 1f ? p_endValue : Lerp(start, start + turn, p_t));
            });
        }

        /// <summary>The shortest turn (-180..180 degrees) from p_from to p_to.</summary>
        private static float Turn(float p_from, float p_to)
        {
            float turn = (p_to - p_from) % 360f;
            return turn > 180f ? turn - 360f : turn < -180f ? turn + 360f : turn;
        }

        private static Tweener By(Component p_target, Action<Vector3> p_add, Vector3 p_byValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                Vector3 done = new Vector3(0f, 0f, 0f);
                return p_t =>
                {
                    Vector3 now = p_byValue * p_t;
                    p_add(now - done);
                    done = now;
                };
            });
        }

        private static Tweener Shake(Component p_target, Func<Vector3> p_get, Action<Vector3> p_set, Vector3 p_strength, float p_duration, int p_vibrato, bool p_fadeOut)
        {
            int swings = Math.Max(1, (int)MathF.Round(p_vibrato * p_duration));
            return new Tweener(p_target, p_duration, () =>
            {
                Vector3 start = p_get();
                return p_t => p_set(start + p_strength * Wave(p_t, swings, p_fadeOut));
            });
        }

        /// <summary>p_swings half sine swings over 0..1, each weaker than the last when p_fadeOut; exactly 0 at both ends.</summary>
        private static float Wave(float p_t, int p_swings, bool p_fadeOut)
        {
            if (p_t <= 0f || p_t >= 1f)
                return 0f;
            float strength = p_fadeOut ? 1f - MathF.Floor(p_t * p_swings) / p_swings : 1f;
            return MathF.Sin(MathF.PI * p_swings * p_t) * strength;
        }
    }
}

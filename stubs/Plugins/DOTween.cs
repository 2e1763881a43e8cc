// Stand-in for DOTween (DG.Tweening): the tweens the scripts call, run on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // A tween starts at once from the target's current value and reaches the end value after `duration` seconds of
    // frames (Time.deltaTime), eased with DOTween's default OutQuad; then OnComplete runs once. A tween whose target
    // has been destroyed is dropped without calling OnComplete, as DOTween's safe mode does.
    public abstract class Tween
    {
        internal UnityEngine.Object m_Target;
        internal float m_Duration;
        internal float m_Elapsed;
        internal Action<float> m_Apply;
        internal TweenCallback onComplete;

        // Advances the tween; true when it has ended.
        internal bool Step(float deltaTime)
        {
            if (m_Target == null) return true;
            m_Elapsed += deltaTime;
            float t = m_Duration <= 0f ? 1f : Math.Min(1f, m_Elapsed / m_Duration);
            m_Apply(t * (2f - t));
            return t >= 1f;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Apply = apply;
            TweenRunner.Add(this);
        }
    }

    // The hidden object whose Update drives every tween; kept across scene loads, made again after it is destroyed.
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner s_Instance;
        readonly List<Tween> m_Tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<TweenRunner>();
            }
            s_Instance.m_Tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tween tween in m_Tweens.ToArray())
            {
                if (!tween.Step(Time.deltaTime)) continue;
                m_Tweens.Remove(tween);
                if (tween.m_Target != null && tween.onComplete != null) tween.onComplete();
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = target.localPosition.x;
            return new Tweener(target, duration, p =>
            {
                Vector3 v = target.localPosition;
                v.x = Lerp(start, endValue, p, snapping);
                target.localPosition = v;
            });
        }

        internal static float Lerp(float a, float b, float p, bool snapping)
        {
            float v = a + (b - a) * p;
            return snapping ? (float)Math.Round(v) : v;
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return new Tweener(target, duration, p => target.alpha = ShortcutExtensions.Lerp(start, endValue, p, false));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = target.anchoredPosition.y;
            return new Tweener(target, duration, p =>
                target.anchoredPosition = new Vector2(target.anchoredPosition.x, ShortcutExtensions.Lerp(start, endValue, p, snapping)));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 start = target.sizeDelta;
            return new Tweener(target, duration, p =>
                target.sizeDelta = new Vector2(ShortcutExtensions.Lerp(start.x, endValue.x, p, snapping), ShortcutExtensions.Lerp(start.y, endValue.y, p, snapping)));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

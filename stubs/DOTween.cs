// Small replacement of the DOTween tweening library: a tween sets its end value at once and is finished.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public class Tweener
	{
		public YieldInstruction WaitForCompletion() => new YieldInstruction();
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this Text target, float endValue, float duration)
		{
			target.color = target.color with { a = endValue };
			return new Tweener();
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			target.position.y = endValue;
			return new Tweener();
		}
	}
}

/*
 * Plays configured show and hide tweens on a UI object, optionally on Start, and can block UI
 * input while a tween runs by disabling the scene's EventSystem until the tween stops playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.GUI
{
	[RequireComponent(typeof(dfTweenPlayableBase))]
	public class SimpleAnimation : MonoBehaviour, ISimpleAnimationable
	{
		[SerializeField]
		private EventSystem eventSystem;

		[SerializeField]
		private dfTweenPlayableBase show;

		[SerializeField]
		private dfTweenPlayableBase hide;

		[SerializeField]
		private bool showOnStart;

		[SerializeField]
		private bool inputInterrupt;

		private dfTweenPlayableBase current;

		[SerializeField]
		private bool disableEventSystemOnPlay = true;

		private int touchCount = 1; //for mobile app

		protected virtual void Start()
		{
			if(!eventSystem)
				eventSystem = FindObjectOfType<EventSystem>();

			if(showOnStart)
				Show();
		}

		public virtual void Show()
		{
			if(show)
			{
				show.Play();
				current = show;

				if(disableEventSystemOnPlay)
				{
					StartCoroutine(DisableEventSystem(show));
				}
			}
		}

		public virtual void Hide()
		{
			if(hide)
			{
				hide.Play();
				current = hide;

				if(disableEventSystemOnPlay)
				{
					StartCoroutine(DisableEventSystem(hide));
				}
			}
		}

		public virtual void _Reset()
		{
			if(current)
				current.Reset();
		}

		/// <summary>
		/// The event system is turned off every frame while the tween plays and back on when it
		/// ends; with inputInterrupt, a new touch after all fingers were lifted resets the current
		/// tween. touchCount is seeded first so a finger already down does not count as a new
		/// touch.
		/// </summary>
		private System.Collections.IEnumerator DisableEventSystem(
			dfTweenPlayableBase tween)
		{
			touchCount = Input.touchCount;
			while(tween.IsPlaying)
			{
				eventSystem.enabled = false;

				if(inputInterrupt)
				{
					if(touchCount == 0 && Input.touchCount > 0)
						_Reset();
					touchCount = Input.touchCount;
				}

				yield return null;
			}

			eventSystem.enabled = true;
		}
	}
}

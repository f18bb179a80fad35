/*
 * Listens to every TouchScript touch phase. When the Unity event system reports any pointer over a
 * UI object, it cancels the touches in that event and every gesture in GesturesToReset, so UI
 * presses do not also drive gestures. Handlers are added in OnEnable and removed in OnDisable. The
 * reflected field handles fetched in OnEnable serve fixTouchscriptInternals. With
 * BlockedBySelectableObjectsOnly set, being over UI blocks only while the event system has a
 * selected object.
 */
using TouchScript;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Reflection;
using System.Collections.Generic;

namespace Garvetra.Unity.UnityGUIUtils
{
	/// <summary>
	/// Filters TouchUIElements from triggering TouchScript
	/// Adapted from http://answers.unity3d.com/questions/1256758/touch-firing-even-when-being-on-top-of-button.html
	/// </summary>
	public class FilteruGUITouch : MonoBehaviour
	{
		/// <summary>
		/// Every entry is cancelled whenever a touch is blocked, so all entries must be assigned.
		/// </summary>
		public Gesture[] GesturesToReset;
		
		public bool BlockedBySelectableObjectsOnly = true;

		FieldInfo idToTouchInfo;
		FieldInfo touchesCancelledInfo;
		MethodInfo cancelTouchMethod;

		void OnEnable()
		{
			// The private fields are looked up by name on the manager's runtime type. GetField
			// returns null if a name is not found.
			idToTouchInfo = TouchScript.TouchManager.Instance.GetType().GetField("idToTouch", BindingFlags.Instance | BindingFlags.NonPublic);
			touchesCancelledInfo = TouchScript.TouchManager.Instance.GetType().GetField("touchesCancelled", BindingFlags.Instance | BindingFlags.NonPublic);

			TouchManager.Instance.TouchesBegan += TouchManagerBegan;
			TouchManager.Instance.TouchesMoved += TouchManagerMoved;
			TouchManager.Instance.TouchesEnded += TouchManagerEnded;
			TouchManager.Instance.TouchesCancelled += TouchManagerCancelled;
		}

		void OnDisable()
		{
			// Unsubscribes only when a manager instance still exists.
			if (TouchManager.Instance != null)
			{
				TouchManager.Instance.TouchesBegan -= TouchManagerBegan;
				TouchManager.Instance.TouchesMoved -= TouchManagerMoved;
				TouchManager.Instance.TouchesEnded -= TouchManagerEnded;
				TouchManager.Instance.TouchesCancelled -= TouchManagerCancelled;
			}
		}

		private void TouchManagerBegan(object sender, TouchEventArgs eventArgs)
		{
			TouchManagerChanged(sender, eventArgs, TouchPhase.Began);
		}

		private void TouchManagerMoved(object sender, TouchEventArgs eventArgs)
		{
			TouchManagerChanged(sender, eventArgs, TouchPhase.Moved);
		}

		private void TouchManagerEnded(object sender, TouchEventArgs eventArgs)
		{
			TouchManagerChanged(sender, eventArgs, TouchPhase.Ended);
		}
		
		private void TouchManagerCancelled(object sender, TouchEventArgs eventArgs)
		{
			TouchManagerChanged(sender, eventArgs, TouchPhase.Canceled);
		}

		private void TouchManagerChanged(object sender, TouchEventArgs eventArgs, TouchPhase touchPhase)
		{
			if (EventSystem.current == null)
			{
				return;
			}
			
			// Index -1 is the pointer id IsPointerOverGameObject uses for the mouse, and 0 to
			// count-1 cover the active touches. Any one of them being over UI cancels all touches
			// in this event, not just that one.
			for (var i = -1; i < Input.touches.Length; i++)
			{
				var checkTouch = EventSystem.current.IsPointerOverGameObject(i);
				if (BlockedBySelectableObjectsOnly)
				{
					checkTouch = checkTouch && EventSystem.current.currentSelectedGameObject != null;
				}

				if (checkTouch)
				{
					foreach (var touch in eventArgs.Touches)
					{
						TouchManager.Instance.CancelTouch(touch.Id);
					}
					
					for (var j = 0; j < GesturesToReset.Length; j++)
					{
						var gesture = GesturesToReset[j];
						gesture.Cancel();
					}
					// Returns after the first match so touches and gestures are cancelled only
					// once per event.
					return;
				}
			}
		}
		
		// A temporary work around to the following known issue in TouchScript 7.0: https://github.com/TouchScript/TouchScript/issues/323
		private void fixTouchscriptInternals()
		{
			// Reads the manager's private set of cancelled ids. An id still in that set but absent
			// from idToTouch is removed; when several such ids exist, only the last one enumerated
			// is removed per call.
			var touchesCancelled = touchesCancelledInfo.GetValue(TouchScript.TouchManager.Instance) as HashSet<int>;
			if (touchesCancelled.Count > 0)
			{
				var idToTouch = idToTouchInfo.GetValue(TouchScript.TouchManager.Instance) as System.Collections.IDictionary;
				int stuckTrueTouchCancel = -1;
				var enumerator = touchesCancelled.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (!idToTouch.Contains(enumerator.Current))
					{
						stuckTrueTouchCancel = enumerator.Current;
					}
				}

				// -1 marks that no such id was found, which relies on touch ids being
				// non-negative.
				if (stuckTrueTouchCancel >= 0)
				{
					touchesCancelled.Remove(stuckTrueTouchCancel);	
				}
			}
		}
	}
}

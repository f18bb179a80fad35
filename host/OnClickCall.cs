/*
 * A call stored with a scene or prefab, as Unity's inspector-wired OnClick / OnValueChanged: the
 * Button or Toggle on this object calls Method on Target (a Toggle passes its new value to a
 * method that takes one). Target is a field, so the clone of a prefab calls its own copy.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public class OnClickCall : MonoBehaviour
	{
		public Component Target;
		public string Method;
		/// <summary>The inspector's fixed argument, for a Button calling a method that takes an int.</summary>
		public int Argument;

		/// <summary>Wires control's Button or Toggle to call method on target.</summary>
		public static void Wire(Component control, Component target, string method)
		{
			OnClickCall call = control.gameObject.AddComponent<OnClickCall>();
			call.Target = target;
			call.Method = method;
		}

		void Awake()
		{
			Button button = GetComponent<Button>();
			if (button != null)
				button.onClick.AddListener(() => Call(null));
			Toggle toggle = GetComponent<Toggle>();
			if (toggle != null)
				toggle.onValueChanged.AddListener(on => Call(on));
		}

		void Call(object value)
		{
			MethodInfo method = Target.GetType().GetMethod(Method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (method == null)
				throw new MissingMethodException(Target.GetType().Name, Method);
			method.Invoke(Target, method.GetParameters().Length == 0 ? null : new object[] { value ?? Argument });
		}
	}
}

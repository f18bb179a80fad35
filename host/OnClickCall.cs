/*
 * A call stored with a scene or prefab, as Unity's inspector-wired OnClick / OnValueChanged: the
 * Button or Toggle on this object calls Method on Target (a Toggle passes its new value to a
 * method that takes one; a Button passes its fixed Argument, converted to the parameter's type). Target
 * is a field, so the clone of a prefab calls its own copy.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public class OnClickCall : MonoBehaviour
	{
		public Component Target;
		public string Method;
		/// <summary>The inspector's fixed argument, for a Button calling a method that takes one.</summary>
		public string Argument;

		/// <summary>Wires control's Button or Toggle to call method on target.</summary>
		public static void Wire(Component control, Component target, string method, string argument = null)
		{
			OnClickCall call = control.gameObject.AddComponent<OnClickCall>();
			call.Target = target;
			call.Method = method;
			call.Argument = argument;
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
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length > 0 && value == null)
				value = Convert.ChangeType(Argument, parameters[0].ParameterType, CultureInfo.InvariantCulture);
			method.Invoke(Target, parameters.Length == 0 ? null : new object[] { value });
		}
	}
}

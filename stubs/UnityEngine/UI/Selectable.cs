// Stand-in for Unity's UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup, InputField and VerticalLayoutGroup (engine not available here).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}

	/// <summary>
	/// A click is onClick.Invoke(), which Unity does only while the button is interactable and
	/// active and enabled.
	/// </summary>
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent {}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	/// <summary>
	/// Setting isOn to a new value raises onValueChanged; in a group, turning one on turns the
	/// others off, and the last one on cannot be turned off.
	/// </summary>
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> {}

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null)
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn) m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		void Set(bool value)
		{
			if (m_IsOn == value)
				return;
			if (m_Group != null && IsActive())
			{
				if (value)
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
				else if (!m_Group.AnyOtherTogglesOn(this))
				{
					return; // the last toggle on in a group stays on
				}
			}
			m_IsOn = value;
			onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			if (m_Group != null) m_Group.RegisterToggle(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != toggle && t != null)
					t.isOn = false;
		}

		internal bool AnyOtherTogglesOn(Toggle toggle)
		{
			foreach (Toggle t in m_Toggles)
				if (t != toggle && t != null && t.isOn)
					return true;
			return false;
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class VerticalLayoutGroup : UIBehaviour
	{
		public float spacing { get; set; }
	}
}

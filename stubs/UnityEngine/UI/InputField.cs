// Stand-in for UnityEngine.UI's InputField (Unity engine is not available here).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = string.Empty;
		[NonSerialized] bool m_Focused;
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// As Unity 5 does, setting the text fires onValueChanged when it changes.
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public bool isFocused { get { return m_Focused; } }
		public void ActivateInputField() { if (IsActive() && IsInteractable()) m_Focused = true; }
		public void DeactivateInputField() { m_Focused = false; }

		public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
		protected override void OnDisable() { m_Focused = false; base.OnDisable(); }

		// Host/test API: types the characters one by one ('\b' erases the last one), each change firing onValueChanged.
		public void SimulateTyping(string input)
		{
			foreach (char c in input ?? string.Empty)
			{
				if (c == '\b') { if (m_Text.Length > 0) text = m_Text.Substring(0, m_Text.Length - 1); }
				else text = m_Text + c;
			}
		}
	}
}

// Stand-in for UnityEngine.UI's InputField (Unity engine is not available here).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = string.Empty;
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

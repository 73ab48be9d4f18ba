// Stand-in for Unity's UI module (UnityEngine.UI): Text, Image and Button with onClick. Nothing is
// drawn; the start prints the labels and buttons instead.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() {
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text { get; set; } = "";
	}

	public class Image : Behaviour {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = new Color(1, 1, 1);
	}

	public class Button : Behaviour {
		public class ButtonClickedEvent : UnityEvent { }
		[System.NonSerialized] ButtonClickedEvent m_onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick => m_onClick;
	}
}

// Stand-in for the Unity engine's UI controls (UnityEngine.UI), with only the members that the
// game's scripts and the example host call: each keeps its value; nothing is drawn or clicked.
using System.Collections.Generic;

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour {
		public bool interactable = true;
	}

	public class Toggle : Behaviour {
		public bool isOn;
	}

	public class InputField : Behaviour {
		public string text = "";
	}

	public class Slider : Behaviour {
		public float value;
	}

	public class Dropdown : Behaviour {
		public class OptionData {
			public string text;

			public OptionData(string text) {
				this.text = text;
			}
		}

		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		int selected;

		/// <summary>Selecting an option shows its text in the caption.</summary>
		public int value {
			get => selected;
			set {
				selected = value;
				captionText.text = options[value].text;
			}
		}
	}
}

// Stand-in for TextMeshPro: a text label and an input field, holding what they show.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text;
		public Color32 color;
	}

	public class TMP_InputField : MonoBehaviour
	{
		public string text = "";
	}
}

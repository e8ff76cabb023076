using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
	// Puts the text of m_stringID, in the current language, in the Text (or TextMesh) of its object.
	public class TextLocalizer : MonoBehaviour
	{
		public StringID m_stringID;

		private void Start()
		{
			ApplyText();
		}

		public void ChangeText(StringID _id)
		{
			m_stringID = _id;
			ApplyText();
		}

		private void ApplyText()
		{
			string text = Strings.Get(m_stringID);

			Text uiText = GetComponent<Text>();
			if (uiText != null)
			{
				uiText.text = text;
				return;
			}

			TextMesh textMesh = GetComponent<TextMesh>();
			if (textMesh != null)
			{
				textMesh.text = text;
			}
		}
	}
}

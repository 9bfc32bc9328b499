/*
 * Joins through a pasted code: the trimmed code is parsed into connection data, then an empty save
 * name starts the join, and any exception is swallowed.
 */
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
	public class MultiplayerJoinCodeMenu : MonoBehaviour
	{
		public TMP_InputField code;
		public SaveFilesSelector saveFileSelector;

		public void Join()
		{
			var trimCode = code.text.Trim();
			if (!string.IsNullOrEmpty(trimCode))
			{
				try
				{
					Managers.GetManager<SavedDataHandler>().ParseConnectionString(trimCode);
					saveFileSelector.SelectedSaveFile("");
				}
				catch { }
			}
		}
	}
}

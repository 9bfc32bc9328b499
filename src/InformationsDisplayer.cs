using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The HUD list of short-lived information lines; each line is a copy of the line template,
    /// removed after its time.
    /// </summary>
    public class InformationsDisplayer : MonoBehaviour
    {
        public GameObject informationDisplayerGameObject;
        public GameObject grid;

        public void AddInformation(float timeToDisplay, string text, DataConfig.UiInformationsType type = DataConfig.UiInformationsType.Null, Sprite sprite = null)
        {
            GameObject line = Instantiate(informationDisplayerGameObject, grid.transform);
            line.SetActive(true);
            line.GetComponent<InformationDisplayer>().SetDisplay(text, sprite, type);
            Destroy(line, timeToDisplay);
        }
    }
}

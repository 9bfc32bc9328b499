/*
 * Holds inspector references to five displayers and returns each one through its getter. Other
 * code reaches it as a manager, as EventHoverShowGroup does with
 * Managers.GetManager<DisplayersHandler>().
 */
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Hands out the HUD and world displayers of the scene.
    /// </summary>
    public class DisplayersHandler : MonoBehaviour
    {
        /// <summary>
        /// Every getter returns its field as it is, so a displayer left unassigned in the inspector
        /// comes back to the caller as null.
        /// </summary>
        public InformationsDisplayer informationsDisplayer;
        public TextWorldDisplayer textWorldDisplayer;
        public ItemWorldDislpayer itemWorldDisplayer;
        public GroupInfosDisplayer groupInfosDisplayer;
        public BuilderDisplayer builderDisplayer;

        public InformationsDisplayer GetInformationsDisplayer()
        {
            return informationsDisplayer;
        }

        public TextWorldDisplayer GetTextWorldDisplayer()
        {
            return textWorldDisplayer;
        }

        public ItemWorldDislpayer GetItemWorldDisplayer()
        {
            return itemWorldDisplayer;
        }

        public GroupInfosDisplayer GetGroupInfosDisplayer()
        {
            return groupInfosDisplayer;
        }

        public BuilderDisplayer GetBuilderDisplayer()
        {
            return builderDisplayer;
        }
    }
}

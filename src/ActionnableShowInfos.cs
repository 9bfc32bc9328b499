/*
 * While the player aims at the object, shows one line for each unit type its world object
 * generates. The text is placed two units along the aim ray and given the player's camera object.
 * It is hidden again on hover out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Added to world objects that generate units: while aimed at, shows what they generate.
    /// </summary>
    public class ActionnableShowInfos : Actionnable
    {
        public override void OnHover()
        {
            WorldObject worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
            List<string> lines = new List<string>();
            // Enum.GetValues walks every unit type, Null included. Types with zero generation add
            // no line, so an object generating nothing shows an empty text.
            foreach (DataConfig.WorldUnitType unitType in Enum.GetValues(typeof(DataConfig.WorldUnitType)))
            {
                float generation = worldObject.GetUnitGeneration(unitType);
                if (generation != 0)
                {
                    lines.Add(Readable.GetReadableUnitGeneration(unitType, generation));
                }
            }
            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer().ShowTo(string.Join("\n", lines), player.GetAimController().GetAimRay().GetPoint(2), player.GetComponentInChildren<Camera>().gameObject);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer().Hide();
            base.OnHoverOut();
        }
    }
}

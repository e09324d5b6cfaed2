/*
 * Holds the plug-in's shared UI assets: the font for every text that Util makes and one colour per
 * tier, which UIDrawer indexes by Data's GetItemTier. The static resources is set only by
 * LoadResources, which must run before any text is made.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FenveRia.EarnStartingItems
{
    public class Resources : MonoBehaviour
    {
        public static Resources resources = null;

        public Font font;
        public List<Color> tierColors = new List<Color>()
        {
            new Color(0.9f, 0.9f, 0.9f),
            new Color(0.47f, 0.7f, 0.25f),
            new Color(0.8f, 0.2f, 0.2f),
            new Color(0.85f, 0.8f, 0.2f),
            new Color(0.3f, 0.55f, 0.9f),
            new Color(1f, 0.55f, 0.1f)
        };

        public void LoadResources()
        {
            resources = this;
            // Qualified in full because this class's own name hides UnityEngine.Resources here.
            font = UnityEngine.Resources.GetBuiltinResource<Font>("Arial.ttf");
        }
    }
}

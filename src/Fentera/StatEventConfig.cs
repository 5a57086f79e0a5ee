/*
 * Holds public settings for a stat event: a target Transform, a card layout, a silent flag and
 * three float durations that default to 1, 0.5 and 0.5.
 */
using UnityEngine;

namespace Fentera
{
    public class StatEventConfig : EventConfig
    {
        public Transform Node;

        public CardContainerLayout Layout;

        public bool Silent;

        public float AddDuration = 1f;

        public float RepositionDuration = 0.5f;

        public float MinDuration = 0.5f;
    }
}

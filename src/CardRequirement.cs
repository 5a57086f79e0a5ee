/*
 * Base class for rules that decide whether a given card passes a check.
 */
using UnityEngine;

public abstract class CardRequirement : MonoBehaviour
{
    public abstract bool Check( Card a_card );
}

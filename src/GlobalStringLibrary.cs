using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

//! @brief contains references to all the global string libraries used by the game, in stack order.
//! Each library can override strings by composition in the derived list.
public class GlobalStringLibrary : StringLibrary
{
    private static GlobalStringLibrary  m_instance;

    public static GlobalStringLibrary   Instance            { get { return m_instance; } }

    //---------
    public override IEnumerable<StringLibrary> NestedLibraries
    {
        // Evaluated lazily on each enumeration. Base libraries come first, then the challenge
        // libraries, so challenge assets loaded later show up on the next pass.
        get
        {
            foreach(StringLibrary current in base.NestedLibraries)
            {
                yield return current;
            }

            AssetManager iconMap = AssetManager.Instance;
            // Challenge libraries are left out while AssetManager does not yet exist.
            if(iconMap != null)
            {
                foreach(ChallengeStringLibrary current in iconMap.ChallengeStringLibraries.Assets)
                {
                    yield return current;
                }
            }
        }
    }

    //---------
    public override void Awake()
    {
        // Assigned before base.Awake runs, so anything base.Awake triggers already sees this
        // instance.
        m_instance  = this;
        base.Awake();
    }

    //---------
    protected override void OnDestroy()
    {
        m_instance = null;
        base.OnDestroy();
    }
}

/*
 * Queues a single text announcement whose string comes from the owning system's string library.
 * StringLibrary is found by casting the owner system to IStringLibraryOwner. OnValidate gives the
 * text a library key when it has none, so the announcement has an entry to look up. The
 * announcement reuses the base icon and colour scheme settings.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Encounter")]
[Name("Queue Text Announcement")]
public class QueueTextAnnouncementTask : QueueAnnouncementTask
{
    [SerializeField, HideInInspector, IncludeParseVariables]
    public VariableString m_text = new VariableString();

    protected override string info
    {
        get
        {
            string result = "Queue Announcement Text:\n";
            result += m_text.GetPreview(StringLibrary);
            return result;
        }
    }
    
    /// <summary>
    /// Null when the owner system does not implement IStringLibraryOwner.
    /// </summary>
    private StringLibrary StringLibrary
    {
        get
        {
            IStringLibraryOwner owner = ownerSystem as IStringLibraryOwner;
            if (owner == null)
            {
                return null;
            }
            return owner.StringLibrary;
        }
    }

    protected override IEnumerable<Announcement> GetAnnoucements()
    {
        // One announcement is yielded per execution, built from the text variable plus the shared
        // icon and colour scheme settings.
        Announcement ann = new Announcement(m_text, StringLibrary, IconData, ColourSchemeKey);

        yield return ann;
    }

    protected override void OnValidate(ITaskSystem newOwnerSystem)
    {
        // Only text without a key gets one, so revalidating keeps an existing key. The key is
        // "ANN_" plus the node ID, for example "ANN_12" for node 12.
        if(!m_text.HasKey)
        {
            Graph graph = newOwnerSystem as Graph;
            if (graph != null)
            {
                var sl = StringLibrary;
                StringLibraryEntry entry = sl.AddKey("ANN_" + node.ID);
                m_text.SetKey(entry.Key, sl);
            }
        }
    }

    public override string StringBBValidate(GraphOwner a_encounterPrefab)
    {
        var result = base.StringBBValidate(a_encounterPrefab);
        return result;
    }
}

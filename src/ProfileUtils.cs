using Fentera.Data;

/// <summary>
/// Questions about a profile collection's save slots. A null collection (none on this machine)
/// has every slot empty.
/// </summary>
public static class ProfileUtils
{
    /// <summary>
    /// The name of the file that keeps the profile collection, without its extension.
    /// </summary>
    public const string PlayerProfileName = "profile";

    /// <summary>
    /// The first slot without a profile, or -1 when every slot has one.
    /// </summary>
    public static int GetFirstEmptySlot(ProfileCollectionData a_collection)
    {
        for (int i = 0; i < a_collection.Slots.Count; i++)
        {
            if (a_collection.Slots[i].ProfileData == null)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The first slot with a profile, or -1 when there is none.
    /// </summary>
    public static int GetFirstFilledSlot(ProfileCollectionData a_collection)
    {
        if (a_collection == null)
        {
            return -1;
        }

        for (int i = 0; i < a_collection.Slots.Count; i++)
        {
            if (a_collection.Slots[i].ProfileData != null)
            {
                return i;
            }
        }
        return -1;
    }

    public static int GetUsedSlotCount(ProfileCollectionData a_collection)
    {
        if (a_collection == null)
        {
            return 0;
        }

        int count = 0;
        foreach (SlotData slot in a_collection.Slots)
        {
            if (slot.ProfileData != null)
            {
                count++;
            }
        }
        return count;
    }

    public static int GetNumFreeSlots(ProfileCollectionData a_collection)
    {
        if (a_collection == null)
        {
            return ProfileManager.k_slotCount;
        }

        return a_collection.Slots.Count - GetUsedSlotCount(a_collection);
    }

    /// <summary>
    /// True when no slot has a profile yet, so the game starts new.
    /// </summary>
    public static bool IsNewGame(ProfileCollectionData a_collection)
    {
        return GetFirstFilledSlot(a_collection) == -1;
    }
}

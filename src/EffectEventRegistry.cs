using System.Collections.Generic;

/// <summary>
/// Contains common info for a given effect event.
/// </summary>
public class EffectEventInfo
{
    /// <summary>
    /// Full event name.
    /// </summary>
    public string Name;

    /// <summary>
    /// Event name without "start"/"stop" suffix.
    /// </summary>
    public string Tag;

    /// <summary>
    /// Whether the event indicates a start or a stop.
    /// </summary>
    public EffectEventType Type;
}

public static class EffectEventRegistry
{
    /// <summary>
    /// Keyed by the full event name, so each name is parsed only once.
    /// </summary>
    static Dictionary<string, EffectEventInfo> m_effectEventInfoByName = new Dictionary<string, EffectEventInfo>();
    
    public static EffectEventInfo Get(string a_effectEventName)
    {
        EffectEventInfo effectEventInfo;
        if (!m_effectEventInfoByName.TryGetValue(a_effectEventName, out effectEventInfo))
        {
            // Get rid of 'effect_' prefix
            var effectName = a_effectEventName.Remove(0, "effect_".Length);

            // The first "effect_".Length characters are dropped whatever they are, and a shorter
            // name throws. Name keeps the suffix.
            effectEventInfo = new EffectEventInfo()
            {
                Name = effectName,
            };

            // Start/stop type
            if (effectName.EndsWith("_start"))
            {
                // Get rid of '_start' suffix
                effectName = effectName.Remove(effectName.Length - "_start".Length);
                effectEventInfo.Type = EffectEventType.Start;
            }
            else if (effectName.EndsWith("_stop"))
            {
                // Get rid of '_stop' suffix
                effectName = effectName.Remove(effectName.Length - "_stop".Length);
                effectEventInfo.Type = EffectEventType.Stop;
            }

            // Example: effect_fire_start gives Name fire_start, Tag fire and Type Start. Without
            // either suffix, Type keeps its default.
            effectEventInfo.Tag = effectName;

            m_effectEventInfoByName.Add(a_effectEventName, effectEventInfo);
        }            

        return effectEventInfo;
    }
}

/*
 * Holds the StringLink entries used to build fortune-card text. These are generic gain and pain
 * links, the add, subtract and ratio operation links, gain/pain pairs for health, maximum health,
 * gold, food and fame, and a single equipment gain link. The links are serialized fields exposed
 * through read-only properties, and the component publishes itself through a static Instance that
 * Awake sets and OnDestroy clears. Because the class is marked to execute in edit mode, Awake and
 * OnDestroy also fire in the editor, so Instance is set there as well.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

//------------------------------------
/// <summary>
/// Special string library for fortune cards
/// </summary>
[ExecuteInEditMode]
public class FortuneStringLibrary : StringLibrary
{
    /// <summary>
    /// Holds whichever instance ran Awake last; OnDestroy sets it to null without checking it is
    /// the same object, so with two libraries present, destroying either leaves Instance null.
    /// </summary>
    private static FortuneStringLibrary     m_instance;

    [SerializeField] private StringLink     m_gain;
    [SerializeField] private StringLink     m_pain;
    [SerializeField] private StringLink     m_operationAdd;
    [SerializeField] private StringLink     m_operationSubtract;
    [SerializeField] private StringLink     m_operationAddRatio;
    [SerializeField] private StringLink     m_operationSubtractRatio;
    [SerializeField] private StringLink     m_healthGain;
    [SerializeField] private StringLink     m_healthPain;
    [SerializeField] private StringLink     m_maxHealthGain;
    [SerializeField] private StringLink     m_maxHealthPain;
    [SerializeField] private StringLink     m_goldGain;
    [SerializeField] private StringLink     m_goldPain;
    [SerializeField] private StringLink     m_foodGain;
    [SerializeField] private StringLink     m_foodPain;
    /// <summary>
    /// Equipment has only a gain link; there is no equipment pain entry to pair with it.
    /// </summary>
    [SerializeField] private StringLink     m_equipmentGain;
    [SerializeField] private StringLink     m_fameGain;
    [SerializeField] private StringLink     m_famePain;

    public static FortuneStringLibrary      Instance                    { get { return m_instance; } }
    public StringLink                       Gain                        { get { return m_gain; } }
    public StringLink                       Pain                        { get { return m_pain; } }
    public StringLink                       OperationAdd                { get { return m_operationAdd; } }
    public StringLink                       OperationSubtract           { get { return m_operationSubtract; } }
    public StringLink                       OperationAddRatio           { get { return m_operationAddRatio; } }
    public StringLink                       OperationSubtractRatio      { get { return m_operationSubtractRatio; } }
    public StringLink                       HealthGain                  { get { return m_healthGain; } }
    public StringLink                       HealthPain                  { get { return m_healthPain; } }
    public StringLink                       MaxHealthGain               { get { return m_maxHealthGain; } }
    public StringLink                       MaxHealthPain               { get { return m_maxHealthPain; } }
    public StringLink                       GoldGain                    { get { return m_goldGain; } }
    public StringLink                       GoldPain                    { get { return m_goldPain; } }
    public StringLink                       FoodGain                    { get { return m_foodGain; } }
    public StringLink                       FoodPain                    { get { return m_foodPain; } }
    public StringLink                       EquipmentGain               { get { return m_equipmentGain; } }
    public StringLink                       FameGain                    { get { return m_fameGain; } }
    public StringLink                       FamePain                    { get { return m_famePain; } }
    
    //---------
    public override IEnumerable<StringLibrary> NestedLibraries
    {
        get
        {
            // Re-yields each library from the base sequence in the same order, so callers see
            // exactly the base set, enumerated lazily each time the property is read.
            foreach(StringLibrary current in base.NestedLibraries)
            {
                yield return current;
            }
        }
    }

    //---------
    public override void Awake()
    {
        // Instance is assigned before base.Awake runs, so code reached from the base
        // initialisation can already see it.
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

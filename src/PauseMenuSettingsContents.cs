using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Fentera.Settings;
using Fentera.Settings.Models;

/// <summary>
/// The settings side of the pause menu: one row per setting of a settings section (each public
/// bool, whole number, number or choice field or property it has), changed by selecting, scrolling or moving left
/// and right on the row. The values a section had when drawn (or last refreshed) are kept, so the
/// page can tell whether anything changed and put it all back.
/// </summary>
public class PauseMenuSettingsContents : PauseMenuContents
{
    public enum SettingsMode
    {
        General,
        Quality,
    }

    /// <summary>
    /// One drawn setting.
    /// </summary>
    private class Entry
    {
        public object Settings;
        public string Name;
        public Type Type;
        public Func<object> Get;
        public Action<object> Set;
        public object Recorded;
        public UILabel Value;
        public Action OnChanged;
    }

    #region Serialized variables

    [SerializeField] private UISelectable m_rowPrefab;
    [SerializeField] private UIGrid m_grid;
    [SerializeField] private float m_numberStep = 0.1f;
    [SerializeField] private StringLink m_onText;
    [SerializeField] private StringLink m_offText;
    [SerializeField] private string m_qualityPresetProperty = "QualityLevel";
    [SerializeField] private StringLink m_controlsText;
    [SerializeField] private Menu m_controlsMenu;
    [SerializeField] private StringLink m_resetProfileText;
    [SerializeField] private Menu m_resetProfileMenu;

    #endregion

    private readonly List<Entry> m_entries = new List<Entry>();
    private readonly List<UISelectable> m_rows = new List<UISelectable>();

    public event Action OnClearChanges;

    public SettingsMode CurrentSettingsMode { get; set; }

    /// <summary>
    /// True when a drawn setting differs from the value kept for it.
    /// </summary>
    public bool HaveSettingsChanged
    {
        get
        {
            foreach (Entry entry in m_entries)
            {
                if (!Equals(entry.Get(), entry.Recorded))
                    return true;
            }
            return false;
        }
    }

    #region Drawing

    /// <summary>
    /// Adds a row for each setting of the section; a_clear empties the page first and a_record keeps
    /// the section's values as they are now.
    /// </summary>
    public void DrawSettings(BaseSettings a_settings, Action a_onChanged, bool a_clear, bool a_record)
    {
        if (a_clear)
            ClearContent();

        object settings = a_settings;
        foreach (MemberInfo member in a_settings.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
        {
            PropertyInfo property = member as PropertyInfo;
            FieldInfo field = member as FieldInfo;
            if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                AddEntry(a_settings, property.Name, property.PropertyType, () => property.GetValue(settings, null), v => property.SetValue(settings, v, null), a_onChanged, a_record);
            else if (field != null && !field.IsInitOnly)
                AddEntry(a_settings, field.Name, field.FieldType, () => field.GetValue(settings), v => field.SetValue(settings, v), a_onChanged, a_record);
        }
    }

    /// <summary>
    /// Draws the quality section; a change of its preset calls a_onPresetChanged instead.
    /// </summary>
    public void DrawQualitySettings(BaseSettings a_settings, Action a_onChanged, Action a_onPresetChanged)
    {
        DrawSettings(a_settings, a_onChanged, true, true);
        foreach (Entry entry in m_entries)
        {
            if (entry.Name == m_qualityPresetProperty)
                entry.OnChanged = a_onPresetChanged;
        }
    }

    /// <summary>
    /// Adds the way into the control bindings page.
    /// </summary>
    public void DrawControlSettings(ControlSettings a_settings)
    {
        AddMenuRow(m_controlsText, m_controlsMenu);
    }

    /// <summary>
    /// Adds the way into the profile reset page.
    /// </summary>
    public void DrawGeneralSettings(GeneralSettings a_settings)
    {
        AddMenuRow(m_resetProfileText, m_resetProfileMenu);
    }

    /// <summary>
    /// Adds a row for a setting that is a bool, whole number, number or choice; others are skipped.
    /// </summary>
    private void AddEntry(object a_settings, string a_name, Type a_type, Func<object> a_get, Action<object> a_set, Action a_onChanged, bool a_record)
    {
        if (!(a_type == typeof(bool) || a_type == typeof(int) || a_type == typeof(float) || a_type.IsEnum))
            return;

        UISelectable row = AddRow();
        UILabel[] labels = row.GetComponentsInChildren<UILabel>(true);
        labels[0].text = a_name;

        Entry entry = new Entry
        {
            Settings = a_settings,
            Name = a_name,
            Type = a_type,
            Get = a_get,
            Set = a_set,
            Value = labels[1],
            OnChanged = a_onChanged,
        };
        entry.Recorded = a_record ? a_get() : null;
        m_entries.Add(entry);

        row.SelectAction = s => Step(entry, 1);
        row.ScrollAction = (s, delta) => Step(entry, delta > 0f ? 1 : -1);
        row.OnNavigateEvent += button =>
        {
            if (button == InputButton.Left)
                Step(entry, -1);
            else if (button == InputButton.Right)
                Step(entry, 1);
        };
        ShowValue(entry);
    }

    private void AddMenuRow(StringLink a_text, Menu a_menu)
    {
        UISelectable row = AddRow();
        UILabel[] labels = row.GetComponentsInChildren<UILabel>(true);
        UIUtils.SetLabelText(labels[0], a_text);
        labels[1].text = string.Empty;
        row.SelectAction = s => MenuManager.Instance.Push(a_menu);
    }

    private UISelectable AddRow()
    {
        UISelectable row = Instantiate(m_rowPrefab, m_contentRoot);
        m_selectableGroup.Add(row);
        m_rows.Add(row);
        return row;
    }

    #endregion

    #region Values

    private void Step(Entry a_entry, int a_direction)
    {
        object value = a_entry.Get();
        Type type = a_entry.Type;

        if (type == typeof(bool))
        {
            value = !(bool)value;
        }
        else if (type == typeof(int))
        {
            value = (int)value + a_direction;
        }
        else if (type == typeof(float))
        {
            value = Mathf.Max(0f, (float)value + m_numberStep * a_direction);
        }
        else
        {
            Array values = Enum.GetValues(type);
            int index = (Array.IndexOf(values, value) + a_direction + values.Length) % values.Length;
            value = values.GetValue(index);
        }

        a_entry.Set(value);
        ShowValue(a_entry);

        if (a_entry.OnChanged != null)
            a_entry.OnChanged();
    }

    private void ShowValue(Entry a_entry)
    {
        object value = a_entry.Get();
        if (value is bool)
            UIUtils.SetLabelText(a_entry.Value, (bool)value ? m_onText : m_offText);
        else if (value is float)
            a_entry.Value.text = ((float)value).ToString("0.##");
        else
            a_entry.Value.text = value.ToString();
    }

    /// <summary>
    /// Shows the current values again and keeps them as the new starting point (for the section's
    /// settings, or for everything drawn when null).
    /// </summary>
    public void RefreshControls(BaseSettings a_settings)
    {
        foreach (Entry entry in m_entries)
        {
            if (a_settings != null && entry.Settings != a_settings)
                continue;

            entry.Recorded = entry.Get();
            ShowValue(entry);
        }
    }

    /// <summary>
    /// Puts every drawn setting back to the value kept for it.
    /// </summary>
    public void ClearAllChanges()
    {
        foreach (Entry entry in m_entries)
        {
            if (entry.Recorded == null)
                continue;

            entry.Set(entry.Recorded);
            ShowValue(entry);
        }

        if (OnClearChanges != null)
            OnClearChanges();
    }

    #endregion

    #region Layout and selection

    public void Position()
    {
        m_grid.Reposition();
    }

    /// <summary>
    /// Links the rows top to bottom and starts the selection on the first.
    /// </summary>
    public void InitialiseSelection()
    {
        for (int i = 0; i < m_rows.Count; ++i)
        {
            m_rows[i].selectOnUp = i > 0 ? m_rows[i - 1] : null;
            m_rows[i].selectOnDown = i < m_rows.Count - 1 ? m_rows[i + 1] : null;
        }

        if (m_rows.Count > 0)
            m_selectableGroup.DefaultSelectable = m_rows[0];
    }

    public void SetFocus()
    {
        UISelection.TrySetGroup(m_selectableGroup);
    }

    public override void ClearContent()
    {
        base.ClearContent();
        m_selectableGroup.ClearChildren();
        m_entries.Clear();
        m_rows.Clear();
    }

    #endregion
}

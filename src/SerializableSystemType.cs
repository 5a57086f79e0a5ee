/*
 * Holds a Type in Unity-serializable form as name strings. The Type itself is not serialized, so
 * after loading it is resolved lazily from the assembly-qualified name.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializableSystemType
{
	[SerializeField]
	string m_Name;
	[SerializeField]
	string m_AssemblyQualifiedName;
	[SerializeField]
	string m_AssemblyName;

	Type m_SystemType;

	public SerializableSystemType(Type _SystemType)
	{
		m_SystemType = _SystemType;
		m_Name = _SystemType.Name;
		m_AssemblyQualifiedName = _SystemType.AssemblyQualifiedName;
		m_AssemblyName = _SystemType.Assembly.FullName;
	}

	public string Name { get { return m_Name; } }
	public string AssemblyQualifiedName { get { return m_AssemblyQualifiedName; } }
	public string AssemblyName { get { return m_AssemblyName; } }
	public Type SystemType { get { if (m_SystemType == null) { GetSystemType(); } return m_SystemType; } }

	void GetSystemType()
	{
		// Type.GetType returns null when the name cannot be resolved. SystemType then stays null
		// and tries again on every access.
		string typeName = m_AssemblyQualifiedName;
		m_SystemType = Type.GetType(typeName);
	}
}

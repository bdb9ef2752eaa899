/*
 * Combines values from many owners into one float, read through the implicit conversion. The
 * result is the value with the highest priority, ties go to the smaller value, and the default
 * applies when no owner remains.
 */
using System.Collections.Generic;

public class MinGroupFloat
{
	class ValueInfo
	{
		public float m_value;
		public object m_owner;
		public int m_priority;

		public ValueInfo(float value, object owner, int priority)
		{
			m_value = value;
			m_owner = owner;
			m_priority = priority;
		}
	}

	List<ValueInfo> m_valueInfos;
	float m_value;
	float m_default;

	public MinGroupFloat(float defaultValue = 0)
	{
		m_value = m_default = defaultValue;
		m_valueInfos = new List<ValueInfo>();
	}

	//getter
	public static implicit operator float(MinGroupFloat x) => x.m_value;

	public void Apply(float value, object owner, int priority = 0)
	{
		// Owners are matched with object ==, that is by reference, so each owner keeps one entry
		// and a repeat Apply overwrites it.
		ValueInfo valueInfo = m_valueInfos.Find(x => x.m_owner == owner);

		if (valueInfo == null)
		{
			m_valueInfos.Add(new ValueInfo(value, owner, priority));
		}
		else
		{
			valueInfo.m_value = value;
			valueInfo.m_priority = priority;
		}

		Recompute();
	}

	public void Remove(object owner)
	{
		if (m_valueInfos.RemoveAll(x => x.m_owner == owner) > 0)
			Recompute();
	}

	public void Reset()
	{
		m_valueInfos.Clear();
		m_value = m_default;
	}

	void Recompute()
	{
		m_value = m_default;
		int maxPriority = int.MinValue;

		foreach (ValueInfo valueInfo in m_valueInfos)
		{
			// Example: default 5 with A(3, priority 0) and B(1, priority 0) gives 1; adding C(9,
			// priority 2) gives 9.
			if (valueInfo.m_priority > maxPriority ||
				(valueInfo.m_priority == maxPriority && m_value > valueInfo.m_value))
			{
				m_value = valueInfo.m_value;
				maxPriority = valueInfo.m_priority;
			}
		}
	}
}

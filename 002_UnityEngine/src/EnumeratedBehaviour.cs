/*
 * Keeps a static set of live T components: each adds itself in Awake and leaves in OnDestroy, so
 * overrides must call base, and First throws when the set is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class EnumeratedBehaviour<T> : MonoBehaviour where T : EnumeratedBehaviour<T>
{
	private static HashSet<T> s_components = new HashSet<T>();

	public static IEnumerable<T> AllInstances()
	{
		return s_components;			
	}

	public static T First()
	{
		return s_components.First();
	}

	protected virtual void Awake()
	{
		s_components.Add((T)this);
	}

	protected virtual void OnDestroy()
	{
		s_components.Remove((T)this);
	}
}

/*
 * Wraps a single serializable name string behind a pass-through property.
 */
using System;
using UnityEngine;

[Serializable]
public class FakeUsernamesData
{
	[SerializeField] private String name;
	public String Name { get { return name; } set { name = value; } }
}

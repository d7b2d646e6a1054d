/*
 * Declares an empty PropertyAttribute that tags fields only and carries no data of its own.
 */
using System;
using UnityEngine;

namespace RoboRyanTron.SearchableEnum
{
	[AttributeUsage ( AttributeTargets.Field )]
	public class SearchableEnumAttribute : PropertyAttribute
	{
	}
}

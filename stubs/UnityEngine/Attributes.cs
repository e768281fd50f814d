// Stand-in for Unity's SerializeField and PropertyAttribute. Instantiate copies a script's public and
// [SerializeField] fields, as Unity serializes them.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}

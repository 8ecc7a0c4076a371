// Stand-in for Unity's UnityEngine.SerializeField: marks a field that the scene sets and Instantiate copies.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}

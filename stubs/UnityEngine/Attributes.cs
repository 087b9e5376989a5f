// Stand-in for UnityEngine's serialization and inspector attributes (Unity engine).
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	public sealed class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is dropped.
		/// </summary>
		public HeaderAttribute(string header) { }
	}
}

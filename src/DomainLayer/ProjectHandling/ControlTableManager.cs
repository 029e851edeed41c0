using System;
using System.Collections.Generic;

namespace Teldevex.Galrivik.DomainLayer.ProjectHandling
{
	/// <summary>
	/// The control table types a project gets a default table of when it has none.
	/// </summary>
	public static class ControlTableManager
	{
		private static List<Type> _types = new List<Type>();

		/// <summary>
		/// Starts the registry anew; this program has no standard tables of its own.
		/// </summary>
		public static void LoadControlTables()
		{
			_types = new List<Type>();
		}

		public static void AddControlTable(Type type)
		{
			if (!_types.Contains(type))
				_types.Add(type);
		}

		internal static bool IsRegistered(Type type)
		{
			return _types.Contains(type);
		}
	}
}

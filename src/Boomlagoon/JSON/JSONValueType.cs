using System;

namespace Boomlagoon.JSON 
{
	/// <summary>
	/// Defines the type of a JSON value.
	/// </summary>
	public enum JSONValueType 
	{
		/// <summary>Defines a JSON string.</summary>
		String,
		/// <summary>Defines a JSON number.</summary>
		Number,
		/// <summary>Defines a JSON object.</summary>
		Object,
		/// <summary>Defines a JSON array.</summary>
		Array,
		/// <summary>Defines a boolean value.</summary>
		Boolean,
		/// <summary>Defines a null value.</summary>
		Null
	}
}

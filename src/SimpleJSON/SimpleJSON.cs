/*
 * JSON output styles (compact or indented) and container kinds (array, object).
 */
using System;

namespace SimpleJSON
{
    public enum JSONTextMode
    {
        Compact,
		Indent
    }

	
	public enum JSONContainerType { Array, Object }
}

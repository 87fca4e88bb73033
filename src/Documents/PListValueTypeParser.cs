/*
 * Maps between plist element names and the PListValueType tags that entries carry, in both
 * directions.
 */
using System;

namespace PListLibrary.Documents
{
	public enum PListValueType
	{
		Unknown = 0,
		Boolean,
		Integer,
		Float,
		Date,
		String,
		Data,
		Array,
		Dictionary,
	}

	public static class PListValueTypeParser
	{
		public static PListValueType StringToType(string input)
		{
			// Lower-casing makes the match case-insensitive. Both true and false map to Boolean,
			// so the element name itself must be kept to recover the value.
			switch(input.ToLower())
			{
				case "true":		return PListValueType.Boolean;
				case "false": 		return PListValueType.Boolean;
				case "integer":		return PListValueType.Integer;
				case "real":		return PListValueType.Float;
				case "date":        return PListValueType.Date;
				case "data":		return PListValueType.Data;
				case "string":		return PListValueType.String;
				case "array":		return PListValueType.Array;
				case "dict":		return PListValueType.Dictionary;
				// Unrecognized names become Unknown rather than throwing.
				default:			return PListValueType.Unknown;
			}
		}
		public static string TypeToString(PListValueType type)
		{
			switch(type)
			{
				case PListValueType.Integer:		return "integer";
				case PListValueType.Float:			return "real";
				case PListValueType.Date:			return "date";
				case PListValueType.String:			return "string";
				case PListValueType.Data:			return "data";
				case PListValueType.Array:			return "array";
				case PListValueType.Dictionary:		return "dict";
				// Boolean and Unknown give an empty name; the serializer writes Boolean entries
				// with their own self-closing tag instead.
				default:							return "";
			}
		}
	}
}

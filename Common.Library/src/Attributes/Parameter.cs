/*
 * Property attribute holding optional minimum and maximum bounds as untyped objects. Bounds that
 * are not passed stay null, so code reading the attribute has to test for null and cast.
 */
using System;

namespace Common.Library.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class Parameter : Attribute
	{
		public readonly object MinValue;
		public readonly object MaxValue;

		public Parameter()
		{
		}

		public Parameter(object minValue)
		{
			MinValue = minValue;
		}

		public Parameter(object minValue, object maxValue)
		{
			MinValue = minValue;
			MaxValue = maxValue;
		}
	}
}

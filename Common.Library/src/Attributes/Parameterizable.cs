/*
 * Marker attribute for properties; it carries no data.
 */
using System;

namespace Common.Library.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class Parameterizable : Attribute
	{
		public Parameterizable()
		{
		}
	}
}

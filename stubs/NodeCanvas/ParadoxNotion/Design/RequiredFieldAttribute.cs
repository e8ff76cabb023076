// Stand-in for ParadoxNotion's ParadoxNotion.Design.RequiredFieldAttribute: marks a task field the editor wants set.
using System;

namespace ParadoxNotion.Design
{
	[AttributeUsage(AttributeTargets.Field)]
	public class RequiredFieldAttribute : Attribute
	{
	}
}

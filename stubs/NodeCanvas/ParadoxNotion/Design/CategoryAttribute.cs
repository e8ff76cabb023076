// Stand-in for ParadoxNotion's ParadoxNotion.Design.CategoryAttribute: the editor menu a task is listed under.
using System;

namespace ParadoxNotion.Design
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public readonly string category;

		public CategoryAttribute(string category)
		{
			this.category = category;
		}
	}
}

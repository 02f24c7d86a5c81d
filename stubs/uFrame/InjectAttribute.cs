// Stand-in for uFrame's IOC InjectAttribute (uFrame is not available here).
using System;

namespace uFrame.IOC
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class InjectAttribute : Attribute
	{
		public InjectAttribute() { }

		public string Name { get; set; }
	}
}

using System.Collections.Generic;
using XNode;
using UnityEngine;
using Data;

[NodeWidth(400)]
public class NarrativeNode : Node
{
	public float a;
	public float b;
	
	public List<DataTableRef> dialogue;

	private void Reset()
	{
		name = "MyName";
	}

	// Return the correct value of an output port when requested
	public override object GetValue(NodePort port)
	{
		if (port.fieldName == "b")
			return GetInputValue("a", this.a);
		else return null;
	}
}

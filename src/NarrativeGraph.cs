/*
 * Empty xNode graph subclass that gives narrative graphs their own asset type.
 */
using XNode;
using UnityEngine;
using Data;
using UnityEngine.Serialization;


public class NarrativeGraph : NodeGraph
{

}

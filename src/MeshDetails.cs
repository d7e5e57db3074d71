/*
 * Plain record that pairs a mesh with the mesh filters and skinned mesh renderers it was found in.
 * instance starts false.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshDetails
{
	public Mesh              mesh;
	public bool              instance;
	
	public List <MeshFilter> FoundInMeshFilters              = new List<MeshFilter>();
	public List <SkinnedMeshRenderer> FoundInSkinnedMeshRenderer             = new List<SkinnedMeshRenderer>();
	
	public MeshDetails() 
	{ 
		this.instance   = false;
	}
}

/*
 * Plain record that pairs a material with the renderers and UI graphics it was found in. All three
 * flags start false.
 */
using System.Collections.Generic;
using UnityEngine;
using UI=UnityEngine.UI;

public class MaterialDetails
{
	public Material material;
	public bool instance;
	public bool isgui;
	public bool isSky;
	
	public List <Renderer>          FoundInRenderers        = new List<Renderer>();
	public List <UI.Graphic>	FoundInGraphics		= new List<UI.Graphic>();
	
	public MaterialDetails() 
	{ 
		this.instance	= false;
		this.isgui	= false;
		this.isSky	= false;
	}
}
